// Stand-in for the AutoCAD Map 3D Industry Model (Enterprise) host: what the plug-in and example call.
namespace Autodesk.Map.IM.Forms
{
	using System;
	using System.ComponentModel.Design;

	/// <summary>
	/// Base of the host's plug-ins; the host sets <see cref="Application"/>.
	/// </summary>
	public class ApplicationPlugIn
	{
		public Application Application { get; set; }

		public virtual void OnInitComplete(object sender, EventArgs e) { }

		public virtual void OnUnload(object sender, EventArgs e) { }
	}

	public class Application
	{
		public event EventHandler WorkspaceOpened;

		public ServiceContainer Services { get; } = new ServiceContainer();

		public string Workspace { get; private set; }

		public Map.MapInterface MapInterface { get; set; }

		public void MsgBox(string text) => Console.WriteLine(text);

		public void OpenWorkspace(string name)
		{
			this.Workspace = name;
			this.WorkspaceOpened?.Invoke(this, EventArgs.Empty);
		}
	}

	public static class Config
	{
		public enum Product { Professional, Enterprise }

		public static class ProductInfo
		{
			public static Product CurrentlyRunning { get; set; }
		}
	}
}

namespace Autodesk.Map.IM.Map
{
	public class MapInterface
	{
		[System.Flags]
		public enum ImplementedMask { WorkspaceOpened = 1, WorkspaceOpenedEvent = 2 }

		public ImplementedMask ImplementedMembers { get; set; }
	}
}

namespace Autodesk.Map.IM.Services
{
	using System;

	public static class ServiceProviderExtensions
	{
		public static T GetService<T>(this IServiceProvider provider) => (T)provider.GetService(typeof(T));
	}
}

namespace Autodesk.Gis.Map.UI
{
	using System;

	public class ProgressIndicator
	{
		public bool ShowCancel { get; set; }

		public void Start(string title, string message, int steps) => Console.WriteLine(title + ": " + message);

		public void End() { }
	}
}

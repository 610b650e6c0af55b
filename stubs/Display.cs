// Stand-in for the host's display models, XML files of Layer elements, and graphics generation, which writes the layers it draws.
namespace Autodesk.Map.IM.Display.Settings
{
	public interface ISettings
	{
		string LastUsedDisplayModel { get; }
	}

	public class DisplaySettings : ISettings
	{
		public string LastUsedDisplayModel { get; set; }
	}
}

namespace Autodesk.Map.IM.Display.DisplayModelManagement
{
	using System.Collections.Generic;
	using System.IO;
	using System.Xml.Linq;

	public interface IDisplayModel
	{
		bool HasLoadOnOpenLayers { get; }
	}

	public interface IDisplayModelRepository
	{
		bool Exists(string path);
		IDisplayModel Load(string path);
	}

	public class DisplayModel : IDisplayModel
	{
		public List<string> Layers { get; } = new List<string>();
		public List<string> LoadOnOpenLayers { get; } = new List<string>();
		public bool HasLoadOnOpenLayers => this.LoadOnOpenLayers.Count > 0;
	}

	public class DisplayModelRepository : IDisplayModelRepository
	{
		public bool Exists(string path) => File.Exists(path);

		public IDisplayModel Load(string path)
		{
			DisplayModel model = new DisplayModel();
			foreach (XElement layer in XElement.Load(path).Elements("Layer"))
			{
				string name = (string)layer.Attribute("Name");
				model.Layers.Add(name);
				if ((bool?)layer.Attribute("LoadOnOpen") == true)
				{
					model.LoadOnOpenLayers.Add(name);
				}
			}

			return model;
		}
	}
}

namespace Autodesk.Map.IM.Display.GraphicsGeneration
{
	using System;
	using Autodesk.Map.IM.Display.Settings;
	using Autodesk.Map.IM.Display.DisplayModelManagement;

	public interface IGraphicsGenerator
	{
		ISettings Settings { get; }
		IDisplayModelRepository DisplayModelRepository { get; }
		IDisplayModel DisplayModel { get; set; }
		bool AutoLoadLayersOnly { get; set; }
		bool ShowProgressBar { get; set; }
		void Draw();
	}

	public class GraphicsGenerator : IGraphicsGenerator
	{
		public ISettings Settings { get; set; }
		public IDisplayModelRepository DisplayModelRepository { get; } = new DisplayModelRepository();
		public IDisplayModel DisplayModel { get; set; }
		public bool AutoLoadLayersOnly { get; set; }
		public bool ShowProgressBar { get; set; }

		public void Draw()
		{
			DisplayModel model = (DisplayModel)this.DisplayModel;
			Console.WriteLine("Drawing with progress bar: " + this.ShowProgressBar);
			foreach (string layer in this.AutoLoadLayersOnly ? model.LoadOnOpenLayers : model.Layers)
			{
				Console.WriteLine("Drawing layer " + layer);
			}
		}
	}
}

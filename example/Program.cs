/*
 * Drives the plug-in the way a host would. Main sets the running product and registers a graphics
 * generator whose settings name the first argument as the last-used display model. It then starts
 * the plug-in, opens a workspace, prints the layers of whatever display model the generator holds,
 * and unloads the plug-in. Start does all setup before calling OnInitComplete, and the tests reuse
 * it unchanged.
 */
namespace Autodesk.Map.IM.Display.LoadOnOpen.Example
{
	using System;
	using Autodesk.Map.IM.Forms;
	using Autodesk.Map.IM.Services;
	using Autodesk.Map.IM.Display.Settings;
	using Autodesk.Map.IM.Display.GraphicsGeneration;
	using Autodesk.Map.IM.Display.DisplayModelManagement;
	using Mask = Autodesk.Map.IM.Map.MapInterface.ImplementedMask;

	/// <summary>
	/// Plays the host: starts the plug-in and opens a workspace.
	/// </summary>
	public static class Program
	{
		/// <summary>
		/// Both workspace-opened flags combined; the tests pass this or zero as the members the map
		/// interface claims to implement.
		/// </summary>
		public const Mask WorkspaceOpenedMembers = Mask.WorkspaceOpened | Mask.WorkspaceOpenedEvent;

		public static void Main(string[] args)
		{
			// With no argument the path is null, so the settings name no last-used display model.
			LoadOnOpenPlugIn plugIn = Start(args.Length > 0 ? args[0] : null, Config.Product.Enterprise, WorkspaceOpenedMembers);
			plugIn.Application.OpenWorkspace("Example");
			// A null DisplayModel casts to null, but an IDisplayModel of any other class would
			// throw here.
			DisplayModel model = (DisplayModel)plugIn.Application.Services.GetService<IGraphicsGenerator>().DisplayModel;
			// Joins the layer names with commas, e.g. Roads and Parcels print as "Roads, Parcels".
			Console.WriteLine(model == null ? "No display model." : "Display model layers: " + string.Join(", ", model.Layers));
			// Unloads only after the workspace has opened, so it cannot change what was printed.
			plugIn.OnUnload(plugIn.Application, EventArgs.Empty);
		}

		/// <summary>
		/// Sets up the host as the product given and starts the plug-in in it.
		/// </summary>
		public static LoadOnOpenPlugIn Start(string displayModelPath, Config.Product product, Mask members)
		{
			// Set before the plug-in exists, so the product is already in place when
			// OnInitComplete runs.
			Config.ProductInfo.CurrentlyRunning = product;
			Application application = new Application { MapInterface = new Map.MapInterface { ImplementedMembers = members } };
			// Registered under the IGraphicsGenerator key, the same key that
			// GetService<IGraphicsGenerator> looks up.
			application.Services.AddService(typeof(IGraphicsGenerator), new GraphicsGenerator { Settings = new DisplaySettings { LastUsedDisplayModel = displayModelPath } });
			LoadOnOpenPlugIn plugIn = new LoadOnOpenPlugIn { Application = application };
			// Called as the host would after loading; no workspace is open yet, so anything tied
			// to opening happens only on a later OpenWorkspace.
			plugIn.OnInitComplete(application, EventArgs.Empty);
			return plugIn;
		}
	}
}

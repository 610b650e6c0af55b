/*
 * Automatically restores the last used display model whenever a workspace opens. At init, it
 * subscribes to the application's WorkspaceOpened event, but only on the Enterprise product and
 * when the map interface reports workspace-opened support; OnUnload detaches the handler only if
 * that subscription happened. On each opening, the handler reads the last used model path from the
 * graphics generator's settings. It loads the model from the repository under a progress
 * indicator, assigns it to the generator and draws only its load-on-open layers unless Shift is
 * held. Any failure is reported in a message box.
 */
namespace Autodesk.Map.IM.Display.LoadOnOpen
{
    using System;
	using Autodesk.Map.IM.Forms;
	using Autodesk.Map.IM.Services;
    using Autodesk.Map.IM.Display.Settings;
	using Autodesk.Map.IM.Display.GraphicsGeneration;
	using Autodesk.Map.IM.Display.DisplayModelManagement;

	/// <summary>
	/// Application plug-in that loads the last used display model when a workspace is opened.
	/// </summary>
	public class LoadOnOpenPlugIn : ApplicationPlugIn
	{
        /// <summary>
        /// Indicates if the plug-in has registered with the application.
        /// </summary>
        private bool isRegistered = false;

        /// <summary>
        /// Method to handle the plug-in initialization complete event.
        /// </summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="e">Event arguments.</param>
        public override void OnInitComplete(object sender, EventArgs e)
        {
            // If either condition fails, no handler is attached and isRegistered stays false.
            if (Config.ProductInfo.CurrentlyRunning == Config.Product.Enterprise &&
                this.CheckMapInterface())
            {
                this.Application.WorkspaceOpened += Application_WorkspaceOpened;
                // This flag is the only record of the subscription, so OnUnload relies on it to
                // decide whether to detach.
                this.isRegistered = true;
            }

            base.OnInitComplete(sender, e);
        }

        /// <summary>
        /// Method to handle the plug-in unload event.
        /// </summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="e">Event arguments.</param>
        public override void OnUnload(object sender, EventArgs e)
        {
            // Skips removal when OnInitComplete never subscribed.
            if (this.isRegistered)
            {
                this.Application.WorkspaceOpened -= Application_WorkspaceOpened;
            }

            base.OnUnload(sender, e);
        }

        /// <summary>
        /// This method is responsible for handling the workspace opened event.
        /// </summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="e">Event arguments.</param>
        private void Application_WorkspaceOpened(object sender, EventArgs e)
        {          
            // Exceptions from service lookup, loading or drawing are caught at the end and shown
            // as a message box, so they do not propagate to the code raising the event.
            try
            {
                IGraphicsGenerator generator = this.Application.Services.GetService<IGraphicsGenerator>();
                // Without a generator service or an open workspace, there is nothing to load into.
                if (generator != null && this.Application.Workspace != null)
                {
                    ISettings settings = generator.Settings;
                    string displayModelPath = settings.LastUsedDisplayModel;
                    // A null or empty path leaves the display unchanged, and a path the repository
                    // no longer has is skipped without a message.
                    if (!string.IsNullOrEmpty(displayModelPath))
                    {
                        IDisplayModelRepository repository = generator.DisplayModelRepository;
                        if (repository.Exists(displayModelPath))
                        {
                            IDisplayModel displayModel = null;
                            Gis.Map.UI.ProgressIndicator indicator = null;
                            try
                            {
                                // The indicator has no cancel button and a single step, covering
                                // only the load; the finally block ends it even if Load throws.
                                indicator = new Gis.Map.UI.ProgressIndicator() { ShowCancel = false };
                                indicator.Start(
                                    Properties.Resources.DisplayModelLoadProgressIndicatorTitle,
                                    Properties.Resources.DisplayModelLoadProgressIndicatorMessage,
                                    1);
                                displayModel = repository.Load(displayModelPath);
                            }
                            finally
                            {
                                if (indicator != null)
                                {
                                    indicator.End();
                                }
                            }

                            // A null load result skips both assignment and drawing.
                            if (displayModel != null)
                            {
                                generator.DisplayModel = displayModel;
                                // The model is always assigned, but the draw needs load-on-open
                                // layers, and holding Shift while the workspace opens suppresses
                                // it.
                                if (displayModel.HasLoadOnOpenLayers &&
                                    (System.Windows.Forms.Control.ModifierKeys & System.Windows.Forms.Keys.Shift) !=
                                    System.Windows.Forms.Keys.Shift)
                                {
                                    // Both generator flags are restored in the finally block, even
                                    // when Draw throws. The progress bar returns to its saved
                                    // value, while AutoLoadLayersOnly is reset to false rather
                                    // than to a saved value.
                                    generator.AutoLoadLayersOnly = true;

                                    bool prevShowProgress = generator.ShowProgressBar;
                                    generator.ShowProgressBar = true;

                                    try
                                    {
                                        generator.Draw();
                                    }
                                    finally
                                    {
                                        generator.ShowProgressBar = prevShowProgress;
                                        generator.AutoLoadLayersOnly = false;
                                    }
                                }
                            }
                        }                        
                    }
                }
            }
            catch (Exception ex)
            {
                this.Application.MsgBox(ex.Message);
            }
        }

        /// <summary>
        /// This method determines if the map interface supports the workspace opened members required for the automatic redraw.
        /// </summary>
        /// <returns>True if the required members are implemented and false otherwise.</returns>
		private bool CheckMapInterface()
		{
			// A null application or map interface yields false.
			if (this.Application != null && this.Application.MapInterface != null) 
			{
				Map.MapInterface.ImplementedMask implementedMembers = this.Application.MapInterface.ImplementedMembers;
				if (implementedMembers != 0)
				{
					Map.MapInterface.ImplementedMask mask = Map.MapInterface.ImplementedMask.WorkspaceOpened | Map.MapInterface.ImplementedMask.WorkspaceOpenedEvent;
					// The test passes if either flag is set; for example, a mask with only
					// WorkspaceOpenedEvent returns true.
					if ((implementedMembers & mask) != 0)
					{
						return true;
					}
				}
			}

			return false;
		}
    }
}

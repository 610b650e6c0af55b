/*
 * Checks the plug-in through Program.Start, with console output captured so that drawing lines and
 * messages can be inspected. Each test may write display model XML to a temp path and start the
 * plug-in with that path as the last-used model. It may unload the plug-in, then opens a workspace
 * and inspects the output and the registered generator's DisplayModel. xUnit creates a new
 * instance for each test, so every test gets its own random path, which Dispose deletes.
 */
namespace Autodesk.Map.IM.Display.LoadOnOpen.Tests
{
	using System;
	using System.IO;
	using Autodesk.Map.IM.Forms;
	using Autodesk.Map.IM.Services;
	using Autodesk.Map.IM.Display.GraphicsGeneration;
	using Autodesk.Map.IM.Display.DisplayModelManagement;
	using Autodesk.Map.IM.Display.LoadOnOpen.Example;
	using Xunit;
	using Mask = Autodesk.Map.IM.Map.MapInterface.ImplementedMask;

	/// <summary>
	/// The plug-in's jobs, in the stand-in host as the example starts it.
	/// </summary>
	public class LoadOnOpenPlugInTests : IDisposable
	{
		/// <summary>
		/// Two layers with only Roads marked LoadOnOpen, so the draw test can tell load-on-open
		/// layers from the rest.
		/// </summary>
		private const string Roads = "<DisplayModel><Layer Name='Roads' LoadOnOpen='true'/><Layer Name='Parcels'/></DisplayModel>";
		/// <summary>
		/// GetRandomFileName only builds a name; no file exists until Open writes XML, so a null
		/// model leaves the path pointing at nothing.
		/// </summary>
		private readonly string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

		[Theory]
		[InlineData(Config.Product.Enterprise, Program.WorkspaceOpenedMembers, true)]
		[InlineData(Config.Product.Professional, Program.WorkspaceOpenedMembers, false)]
		[InlineData(Config.Product.Enterprise, (Mask)0, false)]
		public void RegistersOnlyInEnterpriseWithWorkspaceOpenedMembers(Config.Product product, Mask members, bool registers)
		{
			this.Open(Roads, product, members);
			// A non-null DisplayModel after opening is taken as the sign that the plug-in reacted
			// to the workspace opening.
			Assert.Equal(registers, this.generator.DisplayModel != null);
		}

		[Theory]
		[InlineData(null, false)]
		[InlineData("<DisplayModel><Layer Name='Parcels'/></DisplayModel>", true)]
		public void LoadsLastUsedDisplayModelIfItExists(string displayModel, bool loads)
		{
			string output = this.Open(displayModel);
			// Draw always writes a line starting with "Drawing", so this asserts that Draw never
			// ran, since the model's only layer lacks LoadOnOpen.
			Assert.DoesNotContain("Drawing", output);
			// With the model file present some output is still expected; with a missing file, none
			// at all.
			Assert.Equal(loads, output.Length > 0);
			Assert.Equal(loads, this.generator.DisplayModel != null);
		}

		[Fact]
		public void DrawsLoadOnOpenLayersWithProgressBarAndRestoresFlags()
		{
			string output = this.Open(Roads);
			Assert.Contains("Drawing with progress bar: True", output);
			Assert.Contains("Drawing layer Roads", output);
			Assert.DoesNotContain("Parcels", output);
			// Draw reported ShowProgressBar as true, so both flags must have been set for drawing
			// and then set back to false.
			Assert.False(this.generator.AutoLoadLayersOnly || this.generator.ShowProgressBar);
		}

		[Fact]
		public void ShowsErrorInMsgBox()
		{
			string output = this.Open("not a display model");
			// Loading the same invalid text directly yields the XML parser's exception message,
			// which must appear in the captured output.
			Assert.Contains(Assert.ThrowsAny<Exception>(() => new DisplayModelRepository().Load(this.path)).Message, output);
		}

		[Fact]
		public void DoesNothingAfterUnload()
		{
			// Unloading comes before the workspace opens, so a plug-in still listening would have
			// set DisplayModel.
			this.Open(Roads, unload: true);
			Assert.Null(this.generator.DisplayModel);
		}

		private IGraphicsGenerator generator;

		/// <summary>
		/// Runs after each test; File.Delete does not throw when the file was never written.
		/// </summary>
		public void Dispose() => File.Delete(this.path);

		/// <summary>
		/// Starts the plug-in, opens a workspace and returns what was written.
		/// </summary>
		private string Open(string displayModel, Config.Product product = Config.Product.Enterprise, Mask members = Program.WorkspaceOpenedMembers, bool unload = false)
		{
			if (displayModel != null)
			{
				File.WriteAllText(this.path, displayModel);
			}

			StringWriter output = new StringWriter();
			// Each call installs a fresh writer, so the returned text covers only this call's
			// output.
			Console.SetOut(output);
			LoadOnOpenPlugIn plugIn = Program.Start(this.path, product, members);
			this.generator = plugIn.Application.Services.GetService<IGraphicsGenerator>();
			if (unload)
			{
				plugIn.OnUnload(plugIn.Application, EventArgs.Empty);
			}

			// Opening last means everything the plug-in does in response to the event lands in
			// this call's output.
			plugIn.Application.OpenWorkspace("Test");
			return output.ToString();
		}
	}
}

/*
 * AutoCAD calls Initialize when loading the extension and Terminate on unload, so these bracket
 * the telemetry client's lifetime.
 */
using Autodesk.AutoCAD.Runtime;

namespace MagiSN
{
	public class Main : IExtensionApplication
	{
		EditorReactor editorReactor = new EditorReactor();

		public void Initialize()
		{
			Globals.Telemetry.Initialize();
		}

		public void Terminate()
		{
			Globals.Telemetry.Release();
		}
	}
}

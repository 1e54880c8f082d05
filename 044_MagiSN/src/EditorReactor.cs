/*
 * Hooks the command-start event of every document open at construction and of each document
 * created later, routing all of them to one shared handler.
 */
namespace MagiSN
{
	public class EditorReactor
	{
		public EditorReactor()
		{
			var docMan = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager;
			foreach (Autodesk.AutoCAD.ApplicationServices.Document doc in docMan)
			{
				doc.CommandWillStart += new Autodesk.AutoCAD.ApplicationServices.CommandEventHandler(OnCommandWillStart);
			}
			// Without this subscription, drawings opened after construction would never reach the
			// handler.
			docMan.DocumentCreated += new Autodesk.AutoCAD.ApplicationServices.DocumentCollectionEventHandler(OnDocCreated);
		}
		void OnDocCreated(object sender, Autodesk.AutoCAD.ApplicationServices.DocumentCollectionEventArgs e)
		{
			e.Document.CommandWillStart += new Autodesk.AutoCAD.ApplicationServices.CommandEventHandler(OnCommandWillStart);
		}
		void OnCommandWillStart(object sender, Autodesk.AutoCAD.ApplicationServices.CommandEventArgs e)
		{
		}
	}
}

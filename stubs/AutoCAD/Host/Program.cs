// Stand-in for the AutoCAD program: loads plug-in assemblies, then runs each command name read from standard input.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace AcadStandIn
{
    static class Program
    {
        [STAThread]
        static int Main(string[] args)
        {
            Session.Start();
            if (!string.IsNullOrEmpty(Environment.GetEnvironmentVariable("DISPLAY")))
                AnswerDialogs();
            foreach (var path in args)
            {
                try { Assembly.LoadFrom(Path.GetFullPath(path)); }
                catch (Exception e) { Console.WriteLine("Cannot load " + path + ": " + e.Message); }
                Session.LoadPending();
            }
            Session.Run();
            return 0;
        }

        /// <summary>A dialog that a plug-in shows modally is printed and closed (OK for a message box), as there is no one to click it.</summary>
        static void AnswerDialogs()
        {
            var timer = new Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                foreach (var form in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList())
                {
                    var text = form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance)?.GetValue(form) as string;
                    Console.WriteLine(text != null ? "[MessageBox " + form.Text + "] " + text : "[Dialog " + form.Text + "] closed");
                    form.DialogResult = text != null ? DialogResult.OK : DialogResult.Cancel;
                    form.Close();
                }
            };
            timer.Start();
        }
    }
}

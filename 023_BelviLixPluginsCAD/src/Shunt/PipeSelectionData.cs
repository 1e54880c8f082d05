// One pipe the user picks for a shunt circuit: the prompt, and the system, pressure, temperature and flow read from the pipe.
namespace BelviLix.Plugins.CAD.Shunt
{
    public class PipeSelectionData
    {
        public PipeSelectionData(string prompt)
        {
            Prompt = prompt;
        }

        public string Prompt { get; }
        public string SystemId { get; set; }
        public double Pressure { get; set; }
        public double Temperature { get; set; }
        public double Flow { get; set; }
    }
}

// Stand-in for EO.WebEngine (the engine that runs EO.WebBrowser views): holds its settings only.
namespace EO.WebEngine
{
    public class Engine
    {
        public string Name { get; }
        public bool AllowRestart { get; set; }

        public Engine(string name)
        {
            Name = name;
        }

        public EngineOptions Options { get; } = new EngineOptions();

        public bool IsRunning { get; private set; } = true;

        public static Engine Create(string name) => new Engine(name);

        public void Stop(bool force)
        {
            IsRunning = false;
        }
    }

    public class EngineOptions
    {
        public string CachePath { get; set; }
    }
}

// One Q-model parameter of an element, as in "W=1.5": its name and its value text.
namespace RenroTo.Models
{
    public class Dimension
    {
        public string Name { get; set; }

        public string Value { get; set; }

        /// <summary>The description of the Q-model parameter of the same name.</summary>
        public string Description { get; set; }

        /// <summary>Service-area parameters (names starting with SA_) only steer the drawing of the service area.</summary>
        public bool IsServiceAreaControlParameter()
        {
            return Name != null && Name.StartsWith("SA_", System.StringComparison.OrdinalIgnoreCase);
        }
    }
}

// Values of the electrical attributes countOfPhases and operAreaTypeId.
namespace RenroTo.Models
{
    public enum ElectricalPhase : short
    {
        NotSet = 0,
        OnePhase = 1,
        TwoPhases = 2,
        ThreePhases = 3
    }

    public enum AreaType : short
    {
        None = 0,
        Line = 1,
        Rectangle = 2,
        Circle = 3
    }
}

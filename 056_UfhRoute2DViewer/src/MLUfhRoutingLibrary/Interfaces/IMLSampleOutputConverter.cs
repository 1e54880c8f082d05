/*
 * Contract for turning the text contents of a sample output into an MLSampleOutput.
 */
namespace MLUfhRoutingLibrary.Interfaces
{
    using MLUfhRoutingLibrary.Models;
    using Newtonsoft.Json;

    public interface IMLSampleOutputConverter
    {

        MLSampleOutput ReadMLSampleOutput(string ml_sample_output_contents);
    }
}

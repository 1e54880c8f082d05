/*
 * Turns JSON text into an MLSampleOutput, returning null instead of throwing when the contents
 * cannot be read.
 */
using MLUfhRoutingLibrary.Interfaces;
using MLUfhRoutingLibrary.Models;
using Newtonsoft.Json;
using System;
using System.Linq;

namespace MLUfhRoutingLibrary.Services
{
    public class MLSampleOutputConverter : IMLSampleOutputConverter
    {
        public static MLSampleOutput ConvertToMLSampleOutput(string ml_sample_output_contents, bool flag_debug_show = false)
        {
            // Any exception inside the try, from logging or deserialising, is printed to the
            // console and yields null, so callers must check the result.
            MLSampleOutput output = null;
            try
            {
                if (flag_debug_show)
                {
                    // Shows at most the first 100 characters, so short inputs are printed whole.
                    Console.WriteLine($"Recieved: {ml_sample_output_contents.Substring(0, Math.Min(100, ml_sample_output_contents.Length))}...");
                }
                output = JsonConvert.DeserializeObject<MLSampleOutput>(ml_sample_output_contents, new JsonSerializerSettings { ReferenceLoopHandling = ReferenceLoopHandling.Ignore });
            }
            catch (Exception e)
            {
                Console.WriteLine($"Error converting sample params from provided contents, error {e.Message}");
            }

            return output;
        }

        public MLSampleOutput ReadMLSampleOutput(string ml_sample_output_contents)
        {
            // Instance entry point for the interface; it never prints the debug preview.
            return ConvertToMLSampleOutput(ml_sample_output_contents, false);
        }
    }
}

using System;

namespace RenriRix.Models
{
    /// <summary>
    /// The address of the cloud web app (an Angular app): the base URL without query or
    /// trailing slash, to which the encoded connection info is added as the last path segment.
    /// </summary>
    public class AngularUriBuilder
    {
        private readonly UriBuilder builder;

        public AngularUriBuilder(string url)
        {
            builder = new UriBuilder(url);
        }

        public override string ToString()
        {
            string path = builder.Path.TrimEnd('/');
            string fragment = builder.Fragment;
            return $"{builder.Scheme}://{builder.Uri.Authority}{path}{fragment}";
        }
    }
}

// Stand-in for the Facebook plug-in's Prime31.Facebook graph call (with its own callback) and HTTPVerb,
// answered from FacebookHost on a later frame.

namespace Prime31
{
    public enum HTTPVerb
    {
        GET
    }

    public class Facebook
    {
        static readonly Facebook theInstance = new Facebook();

        public static Facebook instance
        {
            get { return theInstance; }
        }

        /// <summary>Calls completionHandler(error, result) with either an error text or the answer.</summary>
        public void graphRequest(string graphPath, HTTPVerb httpMethod, System.Action<string, object> completionHandler)
        {
            FacebookManager.Later(delegate
            {
                object result;
                string error = FacebookHost.Graph(graphPath, out result);
                completionHandler(error, result);
            });
        }
    }
}

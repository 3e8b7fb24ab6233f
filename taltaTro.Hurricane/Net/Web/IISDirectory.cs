/*
 * Base for directory listings fetched over HTTP: the constructor downloads the page at once,
 * decodes it with the default encoding and passes it to the subclass's ParseStream. The list that
 * ParseStream fills becomes DirectoryItems.
 */
using System.Collections.Generic;
using System.Net;

namespace taltaTro.Hurricane.Net.Web
{
    public abstract class IISDirectory
    {
        private readonly WebClient _webClient;
        private IEnumerable<IISDirectoryItem> _directoryItems;

        public IEnumerable<IISDirectoryItem> DirectoryItems
        {
            get { return _directoryItems; }
            set { _directoryItems = value; }
        }

        protected abstract void ParseStream(string url, string stringStream, List<IISDirectoryItem> directoryItems);

        protected IISDirectory(string url)
        {
            _webClient = new WebClient();
            _directoryItems = new List<IISDirectoryItem>();
            // ParseStream runs from the base constructor, before any subclass constructor body, so
            // it must not rely on fields the subclass sets there; download errors escape the
            // constructor.
            Initialize(url);
        }

        private void Initialize(string url)
        {
            var directoryStream = _webClient.DownloadData(url);
            _webClient.Dispose();
            var stringStream = System.Text.Encoding.Default.GetString(directoryStream);
            var directoryItems = new List<IISDirectoryItem>();
            ParseStream(url, stringStream, directoryItems);
            _directoryItems = directoryItems;
        }
    }
}

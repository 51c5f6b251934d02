using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using BriraTix.Core.Infrastructure;
using BriraTix.Core.Interface;
using Prism.Ioc;

namespace BriraTix.Modes.Model
{
    /// <summary>
    /// Reads the news messages of an RSS file (channel items with title, description and link).
    /// </summary>
    public class RssService
    {
        private readonly string _path;
        private readonly IContainerProvider _containerProvider;

        public RssService(string path, IContainerProvider containerProvider)
        {
            _path = path;
            _containerProvider = containerProvider;
        }

        /// <summary>
        /// The items in file order; a file that cannot be read gives no items, and the error is
        /// logged.
        /// </summary>
        public IEnumerable<Feed> GetLatest()
        {
            try
            {
                return XDocument.Load(_path).Descendants("item")
                    .Select(item => new Feed
                    {
                        Title = (string)item.Element("title"),
                        Description = (string)item.Element("description"),
                        Url = (string)item.Element("link")
                    })
                    .ToList();
            }
            catch (Exception ex)
            {
                _containerProvider.Resolve<ICustomLogger>().LogException(ex);
                return Enumerable.Empty<Feed>();
            }
        }
    }
}

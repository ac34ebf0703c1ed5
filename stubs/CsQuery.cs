// A small working replacement for the CsQuery package, which the package registry doesn't serve.
// It is written from the callers in src/ (the JSON parsers in JsonParser1.Models), not from the
// real library: a CQ is a set of elements of a page parsed by AngleSharp, and selectors are
// handed to AngleSharp's QuerySelectorAll as they are.

using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using AngleSharp.Dom;
using AngleSharp.Html.Parser;

namespace CsQuery
{
    public class CQ : IEnumerable<IElement>
    {
        // One client for every fetch; it takes the system's default proxy (HTTP_PROXY, HTTPS_PROXY).
        private static readonly HttpClient Client = new HttpClient();

        // Where selectors are run: the document for a whole page, else the matched elements.
        private readonly List<IParentNode> contexts;
        private readonly List<IElement> elements;

        private CQ(List<IParentNode> contexts, List<IElement> elements)
        {
            this.contexts = contexts;
            this.elements = elements;
        }

        /// <summary>Parses the HTML into a document; the set holds its root element.</summary>
        public static CQ CreateDocument(string html)
        {
            IDocument document = new HtmlParser().ParseDocument(html ?? string.Empty);
            List<IElement> elements = new List<IElement>();
            if (document.DocumentElement != null)
            {
                elements.Add(document.DocumentElement);
            }
            return new CQ(new List<IParentNode> { document }, elements);
        }

        /// <summary>Fetches the page (a real GET request) and parses it like CreateDocument.</summary>
        public static CQ CreateFromUrl(string url)
        {
            using (HttpResponseMessage response = Client.GetAsync(url).GetAwaiter().GetResult())
            {
                response.EnsureSuccessStatusCode();
                return CreateDocument(response.Content.ReadAsStringAsync().GetAwaiter().GetResult());
            }
        }

        /// <summary>The elements below this set that match the selector, in document order.</summary>
        public CQ this[string selector]
        {
            get
            {
                List<IElement> matches = new List<IElement>();
                HashSet<IElement> seen = new HashSet<IElement>();
                foreach (IParentNode context in contexts)
                {
                    foreach (IElement element in context.QuerySelectorAll(selector))
                    {
                        if (seen.Add(element))
                        {
                            matches.Add(element);
                        }
                    }
                }
                if (contexts.Count > 1)
                {
                    matches.Sort((a, b) => a == b ? 0 : a.CompareDocumentPosition(b).HasFlag(DocumentPositions.Following) ? -1 : 1);
                }
                return new CQ(matches.Cast<IParentNode>().ToList(), matches);
            }
        }

        /// <summary>A set holding only the first element of this one (empty if this one is).</summary>
        public CQ First()
        {
            List<IElement> first = elements.Take(1).ToList();
            return new CQ(first.Cast<IParentNode>().ToList(), first);
        }

        /// <summary>The text content of every element in the set, joined in order.</summary>
        public string Text()
        {
            StringBuilder text = new StringBuilder();
            foreach (IElement element in elements)
            {
                text.Append(element.TextContent);
            }
            return text.ToString();
        }

        public IEnumerator<IElement> GetEnumerator()
        {
            return elements.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}

/*
 * Downloads a web page, parses it with HtmlAgilityPack, and yields one AnchorTag for each anchor
 * whose href contains the target domain, ignoring case. Each AnchorTag copies every attribute and
 * the inner text of its anchor. Because FindLinksToDomainOnWebPage is an iterator, the download
 * and parse happen only when the result is first enumerated. A download failure is thrown at that
 * point, not at the call.
 */
using HtmlAgilityPack;
using System;
using System.Collections.Generic;
using System.Data;
using System.Net;
using System.Text;

namespace WebAutomation
{
    public class LinkFinderClass
    {
        /// <summary>
        /// Finds the links to a domain on a specified web page.
        /// </summary>
        /// <param name="webpageUrl">The url of the web page.</param>
        /// <returns>A collection of AnchorTags.</returns>
        public IEnumerable<AnchorTag> FindLinksToDomainOnWebPage(string webpageUrl, string targetDomain)
        {
            HtmlDocument document = new HtmlDocument();
            document.LoadHtml(GetWebsiteHtml(webpageUrl));

            // SelectNodes gives null rather than an empty collection when the page has no anchors,
            // so this guard ends the sequence empty.
            var anchorTags = document.DocumentNode.SelectNodes("//a");
            if (anchorTags == null)
                yield break;

            foreach (HtmlNode node in anchorTags)
            {
                // An anchor with no href is read as an empty string.
                string hrefValue = node.GetAttributeValue("href", "");
                string hrefValueUpper = hrefValue.ToUpper();
                string targetDomainUpper = targetDomain.ToUpper();
                if (hrefValueUpper.Contains(targetDomainUpper))
                {
                    var anchorTag = new AnchorTag();

                    foreach (HtmlAttribute attribute in node.Attributes)
                        anchorTag.Attributes.Add(attribute.Name, attribute.Value);

                    // InnerText includes the text of elements nested inside the anchor.
                    anchorTag.InnerText = node.InnerText;

                    yield return anchorTag;
                }
            }
        }

        private string GetWebsiteHtml(string webpageUrl)
        {
            var webClient = new WebClient();
            // DownloadData throws a WebException when the request fails, and that exception
            // surfaces during enumeration.
            var responseBytes = webClient.DownloadData(webpageUrl);

            // The bytes are decoded as UTF-8 whatever charset the server declares.
            return Encoding.UTF8.GetString(responseBytes);
        }
    }

    public class AnchorTag
    {
        /// <summary>
        /// All the html attributes in the anchor tag.
        /// </summary>
        public Dictionary<string, string> Attributes { get; private set; }

        public string InnerText { get; set; }

        public AnchorTag ()
        {
            // Created here so callers can Add at once; the private setter means only this class
            // can replace the dictionary.
            Attributes = new Dictionary<string, string>();
        }

        public override string ToString()
        {
            var builder = new StringBuilder();

            // The output is an "InnerText: ..." line, an "Attributes:" line, then one tab-indented
            // name=value line per attribute, such as "\thref=/home".
            builder.AppendLine("InnerText: " + InnerText);
            builder.AppendLine("Attributes:");

            foreach (KeyValuePair<string, string> attribute in Attributes)
                builder.AppendLine("\t" + attribute.Key + "=" + attribute.Value);

            return builder.ToString();
        }
    }
}

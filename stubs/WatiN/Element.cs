// Stand-in for WatiN's element types (Element, Button, Div, Link, SelectList, Option, RadioButton,
// CheckBox, TextField): each wraps one node of the IE stand-in's HtmlAgilityPack document. There is
// no script engine: a link click follows its href, a submit click or Enter posts the form, and other
// clicks, mouse events and fired events change nothing.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using HtmlAgilityPack;

namespace WatiN.Core
{
    public class Element
    {
        internal const int WaitTimeoutSeconds = 30;
        internal readonly Document Container;
        private readonly Func<HtmlNode> _finder;
        private readonly string _description;
        private HtmlNode _node;

        internal Element(Document container, HtmlNode node, Func<HtmlNode> finder, string description)
        {
            Container = container;
            _node = node;
            _finder = finder;
            _description = description;
        }

        /// <summary>The node in the current page; a lookup is run again after the page changed.</summary>
        internal HtmlNode Node
        {
            get
            {
                if (_node != null && _node.OwnerDocument == Container.Dom) return _node;
                _node = _finder == null ? null : _finder();
                return _node;
            }
        }

        private HtmlNode Found
        {
            get
            {
                HtmlNode node = Node;
                // A missing element raises a plain System.Exception in this stub, where WatiN
                // raises its own ElementNotFoundException, so code that catches that specific type
                // does not see this failure.
                if (node == null) throw new Exception("Could not find " + GetType().Name + " element tag matching criteria: " + _description);
                return node;
            }
        }

        public bool Exists => Node != null;
        public string Id => GetAttributeValue("id");
        public string Name => GetAttributeValue("name");
        public string ClassName => GetAttributeValue("class");
        public string Style => GetAttributeValue("style") ?? "";
        public string TagName => Found.Name.ToUpperInvariant();
        public string Text => Regex.Replace(HtmlEntity.DeEntitize(Found.InnerText), @"\s+", " ").Trim();
        public string InnerHtml => Found.InnerHtml;

        public string GetAttributeValue(string attributeName)
        {
            return ReadAttribute(Found, attributeName);
        }

        /// <summary>Reads an attribute as IE reports it: the current value of fields, "True"/"False" for flags.</summary>
        internal static string ReadAttribute(HtmlNode node, string attributeName)
        {
            string name = attributeName.ToLowerInvariant();
            if (name == "classname") name = "class";
            if (name == "value") return ValueOf(node);
            if (name == "readonly" || name == "disabled" || name == "checked" || name == "selected")
                return node.Attributes[name] != null ? "True" : "False";
            HtmlAttribute attribute = node.Attributes[name];
            return attribute == null ? null : HtmlEntity.DeEntitize(attribute.Value);
        }

        internal static string ValueOf(HtmlNode node)
        {
            switch (node.Name)
            {
                case "textarea":
                    return HtmlEntity.DeEntitize(node.InnerText);
                case "select":
                    HtmlNode option = node.Descendants("option").FirstOrDefault(o => o.Attributes["selected"] != null) ?? node.Descendants("option").FirstOrDefault();
                    return option == null ? null : ValueOf(option);
                case "option":
                case "button":
                    return node.Attributes["value"] != null ? HtmlEntity.DeEntitize(node.Attributes["value"].Value) : HtmlEntity.DeEntitize(node.InnerText).Trim();
                default:
                    HtmlAttribute value = node.Attributes["value"];
                    if (value == null) return node.Name == "input" && (InputType(node) == "checkbox" || InputType(node) == "radio") ? "on" : null;
                    return HtmlEntity.DeEntitize(value.Value);
            }
        }

        internal static string InputType(HtmlNode node)
        {
            return node.GetAttributeValue("type", "text").ToLowerInvariant();
        }

        public void SetAttributeValue(string attributeName, string value)
        {
            HtmlNode node = Found;
            string name = attributeName.ToLowerInvariant();
            if (name == "value" && node.Name == "textarea")
                node.InnerHtml = HtmlDocument.HtmlEncode(value ?? "");
            else if (name == "value" && node.Name == "select")
                foreach (HtmlNode option in node.Descendants("option").ToList())
                    SetFlag(option, "selected", ValueOf(option) == value);
            else
                node.SetAttributeValue(name == "classname" ? "class" : name, HtmlDocument.HtmlEncode(value ?? ""));
        }

        internal static void SetFlag(HtmlNode node, string flag, bool on)
        {
            if (on) node.SetAttributeValue(flag, flag);
            else node.Attributes.Remove(flag);
        }

        /// <summary>A link follows its href; a submit button or input submits its form; anything else does nothing.</summary>
        public void Click()
        {
            HtmlNode node = Found;
            if (node.Name == "a")
            {
                string href = node.GetAttributeValue("href", null);
                if (href == null || href.StartsWith("#") || href.StartsWith("javascript:", StringComparison.OrdinalIgnoreCase)) return;
                Container.Load(new Uri(Container.Url, HtmlEntity.DeEntitize(href)), null);
            }
            else if (IsSubmitButton(node))
            {
                HtmlNode form = FormOf(node);
                if (form != null) Container.Submit(form, node);
            }
        }

        internal static bool IsSubmitButton(HtmlNode node)
        {
            if (node.Name == "button") return node.GetAttributeValue("type", "submit").ToLowerInvariant() == "submit";
            return node.Name == "input" && (InputType(node) == "submit" || InputType(node) == "image");
        }

        internal static HtmlNode FormOf(HtmlNode node)
        {
            return node.Ancestors("form").FirstOrDefault();
        }

        // No script engine: mouse events and fired events only need the element to be there.
        public void MouseDown() { _ = Found; }
        public void MouseUp() { _ = Found; }
        public void FireEvent(string eventName) { _ = Found; }

        /// <summary>Enter ('\r') in a field submits its form as a browser does, through its first submit button.</summary>
        public void KeyPress(char character)
        {
            HtmlNode node = Found;
            if (character != '\r' && character != '\n') return;
            HtmlNode form = FormOf(node);
            if (form == null) return;
            Container.Submit(form, form.Descendants().FirstOrDefault(IsSubmitButton));
        }

        /// <summary>Polls until the attribute (or, lacking it, the style property) has the value; throws on timeout.</summary>
        public void WaitUntil(string attributeName, string expectedValue)
        {
            Poll(() =>
            {
                HtmlNode node = Node;
                if (node == null) return false;
                string actual = ReadAttribute(node, attributeName);
                if (actual == null)
                {
                    Match style = Regex.Match(node.GetAttributeValue("style", ""), @"(?:^|;)\s*" + Regex.Escape(attributeName) + @"\s*:\s*([^;]*)", RegexOptions.IgnoreCase);
                    if (style.Success) actual = style.Groups[1].Value.Trim();
                }
                return actual == expectedValue;
            }, "attribute '" + attributeName + "' to equal '" + expectedValue + "'");
        }

        public void WaitUntilExists()
        {
            Poll(() => Exists, "element to exist");
        }

        private void Poll(Func<bool> condition, string what)
        {
            DateTime end = DateTime.Now.AddSeconds(WaitTimeoutSeconds);
            while (!condition())
            {
                // A timeout raises System.TimeoutException in this stub, while WatiN raises its
                // own TimeoutException from WatiN.Core.Exceptions, so a handler for WatiN's type
                // does not catch it.
                if (DateTime.Now > end) throw new TimeoutException("Timeout while waiting " + WaitTimeoutSeconds + " seconds for " + what + ": " + _description);
                Thread.Sleep(100);
            }
        }

        /// <summary>Wraps a node in the element type WatiN gives its tag.</summary>
        internal static Element Wrap(Document container, HtmlNode node)
        {
            if (node.Name == "a") return new Link(container, node, null, "");
            if (node.Name == "div") return new Div(container, node, null, "");
            if (node.Name == "select") return new SelectList(container, node, null, "");
            if (node.Name == "option") return new Option(container, node, null, "");
            if (Kinds.CheckBox(node)) return new CheckBox(container, node, null, "");
            if (Kinds.RadioButton(node)) return new RadioButton(container, node, null, "");
            if (Kinds.Button(node)) return new Button(container, node, null, "");
            if (Kinds.TextField(node)) return new TextField(container, node, null, "");
            return new Element(container, node, null, "");
        }
    }

    /// <summary>Which nodes each element type covers.</summary>
    internal static class Kinds
    {
        public static bool Any(HtmlNode n) => true;
        public static bool Link(HtmlNode n) => n.Name == "a";
        public static bool Div(HtmlNode n) => n.Name == "div";
        public static bool SelectList(HtmlNode n) => n.Name == "select";
        public static bool CheckBox(HtmlNode n) => n.Name == "input" && Element.InputType(n) == "checkbox";
        public static bool RadioButton(HtmlNode n) => n.Name == "input" && Element.InputType(n) == "radio";
        public static bool Button(HtmlNode n) => n.Name == "button" || (n.Name == "input" && new[] { "submit", "button", "reset", "image" }.Contains(Element.InputType(n)));
        public static bool TextField(HtmlNode n) => n.Name == "textarea" || (n.Name == "input" && !new[] { "checkbox", "radio", "submit", "button", "reset", "image", "file" }.Contains(Element.InputType(n)));
    }

    public class Button : Element
    {
        internal Button(Document c, HtmlNode n, Func<HtmlNode> f, string d) : base(c, n, f, d) { }
    }

    public class Div : Element
    {
        internal Div(Document c, HtmlNode n, Func<HtmlNode> f, string d) : base(c, n, f, d) { }
    }

    public class Link : Element
    {
        internal Link(Document c, HtmlNode n, Func<HtmlNode> f, string d) : base(c, n, f, d) { }
    }

    public class TextField : Element
    {
        internal TextField(Document c, HtmlNode n, Func<HtmlNode> f, string d) : base(c, n, f, d) { }

        public void TypeText(string value)
        {
            // WatiN's TypeText raises an exception for a disabled or read-only field and types key
            // by key. This stub does neither: it writes the whole value over the old one in a
            // single step, even into a disabled or read-only field.
            SetAttributeValue("value", value);
        }
    }

    public class CheckBox : Element
    {
        internal CheckBox(Document c, HtmlNode n, Func<HtmlNode> f, string d) : base(c, n, f, d) { }

        public bool Checked
        {
            get => Node?.Attributes["checked"] != null;
            set => SetFlag(Node ?? throw new Exception("Could not find CheckBox"), "checked", value);
        }
    }

    public class RadioButton : Element
    {
        internal RadioButton(Document c, HtmlNode n, Func<HtmlNode> f, string d) : base(c, n, f, d) { }

        /// <summary>Checking a radio clears the others of its group (same name, same form).</summary>
        public bool Checked
        {
            get => Node?.Attributes["checked"] != null;
            set
            {
                HtmlNode node = Node ?? throw new Exception("Could not find RadioButton");
                string name = node.GetAttributeValue("name", null);
                if (value && name != null)
                {
                    HtmlNode scope = FormOf(node) ?? node.OwnerDocument.DocumentNode;
                    foreach (HtmlNode other in scope.Descendants("input").Where(o => Kinds.RadioButton(o) && o.GetAttributeValue("name", null) == name && FormOf(o) == FormOf(node)))
                        SetFlag(other, "checked", false);
                }
                SetFlag(node, "checked", value);
            }
        }
    }

    public class SelectList : Element
    {
        internal SelectList(Document c, HtmlNode n, Func<HtmlNode> f, string d) : base(c, n, f, d) { }

        public List<Option> Options => (Node?.Descendants("option") ?? Enumerable.Empty<HtmlNode>()).Select(o => new Option(Container, o, null, "")).ToList();
    }

    public class Option : Element
    {
        internal Option(Document c, HtmlNode n, Func<HtmlNode> f, string d) : base(c, n, f, d) { }

        public string Value => GetAttributeValue("value");

        /// <summary>Marks this option selected; in a single-choice list the others lose it.</summary>
        public void Select()
        {
            HtmlNode node = Node ?? throw new Exception("Could not find Option");
            HtmlNode select = node.Ancestors("select").FirstOrDefault();
            if (select != null && select.Attributes["multiple"] == null)
                foreach (HtmlNode other in select.Descendants("option"))
                    SetFlag(other, "selected", false);
            SetFlag(node, "selected", true);
        }
    }
}

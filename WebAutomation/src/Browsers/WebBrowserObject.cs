/*
 * Defines the contract a browser wrapper fulfils, so callers can drive a page without knowing
 * which automation library is underneath. Lookups take a WatiN constraint or a plain value and
 * return an ElementProperties, whose Element is later handed back, typed as object, to action
 * methods such as ButtonClick, TypeText or LinkClick. Frames and the links inside them are
 * addressed by integer index, and a wrapper is ended by Dispose, which reports success as a bool
 * instead of through IDisposable.
 */
namespace WebAutomation.Browsers
{
    public abstract class WebBrowserObject 
    {
        /// <summary>
        /// Virtual with a null default, unlike every other member here, which is abstract; a
        /// wrapper overrides it only to expose its underlying browser object, as ChromeBrowser does
        /// with its ChromeDriver.
        /// </summary>
        public virtual object GetWebBrowserObject() => null;
        public abstract int ProcessID { get; }
        public abstract ElementProperties Button(WatiN.Core.Constraints.Constraint find);
        public abstract void ButtonWaitUntilExists(WatiN.Core.Constraints.Constraint find);
        public abstract void DivWaitUntilAttributeValue(string divID, string attributeName, string expectedValue);
        public abstract void WaitForComplete();
        public abstract ElementProperties CheckBox(WatiN.Core.Constraints.Constraint find);
        public abstract object Div(WatiN.Core.Constraints.Constraint find);
        public abstract object DomContainer();
        public abstract void CaptureWebPageAsImage(string imageFileName, string imageQualityString, int imageQuality);
        public abstract ElementProperties Element(WatiN.Core.Constraints.Constraint find);
        public abstract ElementProperties Element();
        public abstract System.Collections.Generic.Dictionary<int, object> Frames();
        public abstract void WaitForCompleteIFrame(int iframeIndex, int secondsToWait);
        public abstract ElementProperties ElementIFrame(int iframeIndex, string idOrNameOrClassOrValue);
        public abstract void GoTo(string url);
        public abstract string Html();
        public abstract string HtmlIFrame(int iframeIndex);
        public abstract ElementProperties Link(string attributeValue);
        public abstract System.Collections.Generic.Dictionary<int, object> FrameLinks(int iframeIndex);
        public abstract string GetIFrameLinkAttributeValue(int iframeIndex, int linkIndex, string attributeName);
        public abstract string GetIFrameLinkClassName(int iframeIndex, int linkIndex);
        public abstract void RunScript(string scriptToRun);
        public abstract ElementProperties SelectList(WatiN.Core.Constraints.Constraint find);
        /// <summary>
        /// The object parameters of this and the other action methods accept the Element value an
        /// earlier lookup returned, such as the IWebElement ChromeBrowser stores.
        /// </summary>
        public abstract void CheckBoxCheck(object checkBox, string valueOrId);
        public abstract void ElementClick(object element);
        public abstract bool SelectListSelect(object element, string selectListValue);
        public abstract void ShowWindow(WatiN.Core.Native.Windows.NativeMethods.WindowShowStyle windowShowStyle);
        public abstract ElementProperties TextField(WatiN.Core.Constraints.Constraint find);
        public abstract ElementProperties TextFieldIFrame(int iframeIndex, WatiN.Core.Constraints.Constraint find);
        /// <summary>
        /// TypeText and KeyPressEnter receive a WebBrowserObject alongside the field, so the typing
        /// can reach a browser wrapper as well as the element.
        /// </summary>
        public abstract void TypeText(object textField, string textValueToType, WebBrowserObject webBrowserObject);
        public abstract ElementProperties ButtonIFrame(int iframeIndex, WatiN.Core.Constraints.Constraint find);
        public abstract void ButtonClick(object buttonField);
        public abstract void ButtonMouseDown(object buttonField);
        public abstract void ButtonMouseUp(object buttonField);
        public abstract string GetLinkAttributeValue(object link, string attributeToGet);
        public abstract void LinkClick(object link);
        public abstract System.Collections.Generic.Dictionary<int, ElementProperties> Elements();
        public abstract string GetIFrameAttributeValue(int iframeIndex, string attributeName);
        public abstract bool ElementExist(object element);
        public abstract ElementProperties RadioButton(WatiN.Core.Constraints.Constraint find);
        public abstract void RadioButtonCheck(object radioButton, string valueOrId);
        public abstract bool Dispose();
        public abstract ElementProperties GetLinkByText(string text, int index);
        public abstract void WinFormType(int winHandle, string textBoxId, string textToType);
        public abstract void KeyPressEnter(object textField, string keyName, WebBrowserObject browserObject);
        public abstract void Refresh(string keys);
        /// <summary>
        /// A struct, so each assignment copies it. A default value has Element null, Exists false
        /// and the strings and ElementAttributes null, which is what ChromeBrowser returns when a
        /// lookup finds nothing. Copies still share one ElementAttributes dictionary, since only
        /// its reference is copied.
        /// </summary>
        public struct ElementProperties
        {
            private object _element;
            private bool _exists;
            private string _elementType;
            private string _elementHTMLType;
            private System.Collections.Generic.Dictionary<string, string> _elementAttributes;
            public object Element { get => _element; set => _element = value; }
            public bool Exists { get => _exists; set => _exists = value; }
            public string ElementType { get => _elementType; set => _elementType = value; }
            public string ElementHTMLType { get => _elementHTMLType; set => _elementHTMLType = value; }
            public System.Collections.Generic.Dictionary<string, string> ElementAttributes { get => _elementAttributes; set => _elementAttributes = value; }
        }
    }
}

/*
 * Starts an Internet Explorer driver, then runs a WebAuto test built from the first command-line
 * argument with the general exception rules.
 */
using WebAutomation;

namespace TestWebAutomation
{
    class Program
    {
        static void Main(string[] args)
        {
            var options = new OpenQA.Selenium.IE.InternetExplorerOptions();
            options.IntroduceInstabilityByIgnoringProtectedModeSettings = true;
            OpenQA.Selenium.IWebDriver driver = new OpenQA.Selenium.IE.InternetExplorerDriver(options);

            // Throws IndexOutOfRangeException when launched without arguments.
            WebAuto auto = new WebAuto(args[0]);
            auto.RunTest(null, null, null, null, false, null, WebAutoUtils.General.GetExceptionRules());
        }
    }
}

/*
 * Saves a screenshot of the current page as a JPEG in the test result folder for the "capture"
 * step. ExecuteCommand builds the file path and reads an optional quality, and
 * CaptureWebPageAsImage clamps that quality before handing both its text and number forms to the
 * browser wrapper.
 */
using System;
using System.Data;

using System.Windows.Forms;


namespace WebAutomation
{
    public class PictureCommand : CommandBase
    {
        public PictureCommand(WebAutomation.Browsers.WebBrowserObject browserObject)
        {
            this.Initialize(browserObject);
        }




        public override bool ExecuteCommand(WebAutomation.Browsers.WebBrowserObject browserObject, string[] parameter, string url, string testRepo, string testResultLocation, string dbConnString, ref System.Data.DataSet dataFromDB, ref TestLineResult testLineResult, ref bool stopTest, WebAutoUtils.ITestDataExceptionRules testDataExceptionRules)
        {
            string commandName = parameter[0];
            

            try
            {
                testLineResult.LineCommand = commandName;
                testLineResult.LineParameter = parameter[1];
                if (this.BrowserObject == null) { this.BrowserObject = browserObject; }

                // e.g. result folder "C:\res" and name "home\r\n" give "C:\res\home.jpg".
                string imageLocationFileName = testResultLocation + "\\" + parameter[1].Replace("\r\n", "") + ".jpg";

                // Quality defaults to 20 when parameter[2] is missing or not a whole number; both
                // exceptions are swallowed.
                int imageQuality = 20;
                try
                {
                    imageQuality = System.Convert.ToInt32(parameter[2]);
                }
                catch { }

                switch (commandName.ToLower())
                {
                    
                    //----

                    case "capture":
                        {
                            this.CaptureWebPageAsImage(imageLocationFileName,imageQuality.ToString());
                            testLineResult.LinePassed = true;
                            break;

                        }

                }
            }
            catch (Exception ex)
            {
                testLineResult.IsFrameworkError = true;
                testLineResult.LineMessage = "Error." + ex.Message + "." + ex.StackTrace;
                testLineResult.LinePassed = false;
            }

            return testLineResult.LinePassed;
        }



        //--IMAGE--
       
        public virtual void CaptureWebPageAsImage(string imageFileName, string imageQualityString)
        {
            // The string is parsed again because this public method can also be called directly;
            // text that fails to parse keeps 20.
            int imageQuality = 20;
            try
            {
                imageQuality = System.Convert.ToInt32(imageQualityString);
            }
            catch { }
            // Only the upper bound is enforced, so "150" becomes 100, and the original string is
            // still sent alongside the clamped number.
            if (imageQuality > 100) { imageQuality= 100; }

            this.BrowserObject.CaptureWebPageAsImage(imageFileName, imageQualityString, imageQuality);
        }



    }
}

/*
 * Holds a command name and its parameter strings, with no behavior.
 */
namespace WebAutomation
{
   public class TestCommandObject
    {
        public string CommandName { get; set; }
        public string[] CommandParameters { get; set; }

        public TestCommandObject()
        {

        }
    }
}

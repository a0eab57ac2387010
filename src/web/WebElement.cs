/*
 * Base for page parts that write their output through a WebContext.
 */
namespace NntpApp.web
{
    public abstract class WebElement
    {
        public abstract void Print(WebContext ctx);
    }
}

/*
 * Key event that also records the data browser it concerns.
 */
namespace Classmate
{
    public class cDataBrowserKeyEvent : cKeyEvent
    {
        public cDataBrowser DataBrowser;
    }
}

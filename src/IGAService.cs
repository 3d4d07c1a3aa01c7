/*
 * Declares analytics calls for page views, categorized events, and exceptions flagged as fatal or
 * not.
 */
using System;

namespace LanbeVik
{
    /// <summary>
    /// GAService definition
    /// </summary>
    public interface IGAService
    {
        void Track_App_Page(String PageNameToTrack);
        void Track_App_Event(String GAEventCategory, String EventToTrack);
        void Track_App_Exception(String ExceptionMessageToTrack, Boolean isFatalException);
    }
}

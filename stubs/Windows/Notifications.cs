// Stand-in for the Windows shell's toast notifications (Windows.UI.Notifications): the members SLTool calls.
// The stand-in shell writes each toast it shows (app id and XML) to standard output, then activates it as a user's click would.
using System;
using Windows.Data.Xml.Dom;

namespace Windows.UI.Notifications
{
    public enum ToastTemplateType
    {
        ToastImageAndText02
    }

    public class ToastNotification
    {
        public ToastNotification(XmlDocument content)
        {
            Content = content;
        }

        public XmlDocument Content { get; }

        public event Action<ToastNotification, object> Activated;

        internal void Activate()
        {
            Activated?.Invoke(this, null);
        }
    }

    public class ToastNotifier
    {
        private readonly string applicationId;

        internal ToastNotifier(string applicationId)
        {
            this.applicationId = applicationId;
        }

        public void Show(ToastNotification notification)
        {
            Console.WriteLine("toast {0}: {1}", applicationId, notification.Content.GetXml());
            notification.Activate();
        }
    }

    public static class ToastNotificationManager
    {
        public static XmlDocument GetTemplateContent(ToastTemplateType type)
        {
            XmlDocument template = new XmlDocument();
            template.LoadXml("<toast><visual><binding template=\"" + type + "\"><image id=\"1\" src=\"\"/><text id=\"1\"></text><text id=\"2\"></text></binding></visual></toast>");
            return template;
        }

        public static ToastNotifier CreateToastNotifier(string applicationId)
        {
            return new ToastNotifier(applicationId);
        }
    }
}

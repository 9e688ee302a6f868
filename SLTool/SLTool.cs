/*
 * Exposes a singleton that raises Windows toast notifications and lists the current user's
 * installed package family names. The first access to Instance runs the private constructor, which
 * hooks assembly resolution so that dependencies are loaded from the folder of the executing
 * assembly. Clicking a toast passes the stored command line to the native CallLoad export in
 * SLToolWrapper.dll.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using Windows.Management.Deployment;
using Windows.Data.Xml.Dom;
using Windows.UI.Notifications;
using Windows.ApplicationModel;
using System.IO;

namespace SLTool
{
    public class SLTool
    {
        private static volatile SLTool _instance;
        private static object syncRoot = new object();



        [DllImport("SLToolWrapper.dll", CallingConvention = CallingConvention.Cdecl, CharSet=CharSet.Unicode)]
        public static extern bool CallLoad(string executablePath, string commandLine, string verb, bool hide);


        /// <summary>
        /// Private, so the only way to construct this is through Instance; that keeps the resolve
        /// handler subscribed a single time.
        /// </summary>
        SLTool()
        {
            // Subscribe to the AssemblyResolve event on the AppDomain
            AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(CurrentDomain_AssemblyResolve);
        }

        // Capture the AssemblyResolve event and find the missing assembly, load it, and return!
        Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
        {
            String path = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);

            string[] names = args.Name.Split(new char[] { ',' });
            // For a request such as "Foo, Culture=neutral", names[0] is "Foo", so Foo.dll is
            // looked for beside the executing assembly.
            if ((names.Count() > 0) && File.Exists(Path.Combine(path, names[0] + ".dll")))
            {
                // Load the missing assembly
                return Assembly.LoadFrom(Path.Combine(path, names[0] + ".dll"));
            }

            // Returning null leaves the load failure to the runtime as usual.
            return null;
            
        }


        public static SLTool Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (syncRoot)
                    {
                        // The second check under the lock stops two racing threads from each
                        // creating an instance, and the volatile field makes the published
                        // reference visible to threads that skip the lock.
                        if (_instance == null)
                            _instance = new SLTool();
                    }
                }

                return _instance;
            }
        }

        public void ShowToasterMsg(string iconPath, string displayName, string title, string message, string appType, string cmdLine, string cmdLineArgs)
        {
            try
            {
               
                // Universal apps get no toast from here; the call returns without showing
                // anything.
                if (appType == "universal")
                {
                    return;
                }

            
                
                XmlDocument toastXml = ToastNotificationManager.GetTemplateContent(ToastTemplateType.ToastImageAndText02);

                XmlNodeList toastTextElements = toastXml.GetElementsByTagName("text");

                if (toastTextElements.Count > 0)
                    toastTextElements[0].AppendChild(toastXml.CreateTextNode(title));

                // Each text node is filled only if the template provides it: the title goes in the
                // first and the message in the second.
                if (toastTextElements.Count > 1)
                    toastTextElements[1].AppendChild(toastXml.CreateTextNode(message));

                XmlNodeList toastImageElements = toastXml.GetElementsByTagName("image");

                toastImageElements[0].Attributes.GetNamedItem("src").NodeValue = iconPath;

                ToastNotification notification = new ToastNotification(toastXml);

                
                // The handler captures cmdLine and cmdLineArgs and passes them to CallLoad with
                // hide set to false; any exception is discarded so a click never throws.
                notification.Activated += (sender, args) =>
                {
                    try
                    {
                        CallLoad(cmdLine, cmdLineArgs, "", false);
                    }
                    catch (Exception)
                    {
                    }
                };
                // The notifier is created under displayName, and any failure while building or
                // showing the toast ends the call silently.
                ToastNotificationManager.CreateToastNotifier(displayName).Show(notification);
            }
            catch (Exception ex)
            {
            }
        }

        public string FindPackagesForUser()
        {
            try
            {
           
                PackageManager packageManager = new PackageManager();
                IEnumerable<Package> packages = packageManager.FindPackagesForUser("");

                string values = "";

                foreach (Package package in packages)
                {
                    // A comma goes in only once something has been appended, so packages A and B
                    // yield "A,B".
                    if (!string.IsNullOrEmpty(values))
                        values = values + ",";

                    values = values + package.Id.FamilyName;
                }

                return values;
            }
            catch (Exception ex)
            {

            }
                
            // Reached only when the package lookup throws, so a failure and a user with no
            // packages both return an empty string.
            return "";
          }
    }
}

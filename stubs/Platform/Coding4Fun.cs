// Stand-in for Coding4Fun's PhoneHelper: reads the app's manifest.
using System;
using System.IO;
using System.Xml.Linq;

namespace Coding4Fun.Phone.Controls.Data
{
    public static class PhoneHelper
    {
        /// <summary>
        /// Reads an attribute of the App element of the app's WMAppManifest.xml, which ships beside the app.
        /// </summary>
        public static string GetAppAttribute(string attributeName)
        {
            XDocument manifest = XDocument.Load(Path.Combine(AppContext.BaseDirectory, "WMAppManifest.xml"));
            return (string)manifest.Root.Element("App").Attribute(attributeName);
        }
    }
}

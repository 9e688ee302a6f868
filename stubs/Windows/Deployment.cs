// Stand-in for the Windows package manager (Windows.Management.Deployment, Windows.ApplicationModel): the members SLTool calls.
// The user's packages are the folders of the user's Packages folder (local application data/Packages), as Windows keeps
// %LOCALAPPDATA%\Packages\<family name>.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Windows.ApplicationModel;

namespace Windows.ApplicationModel
{
    public class PackageId
    {
        public string FamilyName { get; internal set; }
    }

    public class Package
    {
        public PackageId Id { get; } = new PackageId();
    }
}

namespace Windows.Management.Deployment
{
    public class PackageManager
    {
        // userSecurityId "" is the current user
        public IEnumerable<Package> FindPackagesForUser(string userSecurityId)
        {
            string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Packages");
            if (!Directory.Exists(folder))
            {
                return Enumerable.Empty<Package>();
            }
            return Directory.GetDirectories(folder).Select(Path.GetFileName).OrderBy(name => name, StringComparer.Ordinal)
                .Select(name => { Package package = new Package(); package.Id.FamilyName = name; return package; }).ToList();
        }
    }
}

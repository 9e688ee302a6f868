// Stand-in for WMI (System.Management), which only throws on Linux.
// It answers "SELECT Property FROM Win32_Class" from the SMBIOS values that Linux keeps as files
// in /sys/class/dmi/id, or in the folder that the environment variable DMI_ID_FOLDER names.
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;

namespace System.Management
{
    public class PropertyData
    {
        public string Name { get; set; }
        public object Value { get; set; }
    }

    public class ManagementBaseObject
    {
        public List<PropertyData> Properties { get; } = new List<PropertyData>();
    }

    public class ManagementObjectCollection : IEnumerable<ManagementBaseObject>, IDisposable
    {
        private readonly List<ManagementBaseObject> objects = new List<ManagementBaseObject>();

        internal void Add(ManagementBaseObject item)
        {
            objects.Add(item);
        }

        public IEnumerator<ManagementBaseObject> GetEnumerator()
        {
            return objects.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public void Dispose()
        {
        }
    }

    public class ManagementObjectSearcher : IDisposable
    {
        // WMI class and property -> file in /sys/class/dmi/id
        private static readonly Dictionary<string, string> DmiFiles = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { "Win32_BaseBoard.SerialNumber", "board_serial" },
            { "Win32_BIOS.SerialNumber", "product_serial" },
            { "Win32_ComputerSystemProduct.Name", "product_name" },
            { "Win32_ComputerSystemProduct.Version", "product_version" }
        };

        private readonly string query;

        public ManagementObjectSearcher(string queryString)
        {
            query = queryString;
        }

        public ManagementObjectCollection Get()
        {
            ManagementObjectCollection collection = new ManagementObjectCollection();
            // Unlike WMI's full WQL, this stub accepts only one property from one class, with no
            // WHERE or *, and throws ArgumentException for anything else.
            Match match = Regex.Match(query, @"^\s*SELECT\s+(\w+)\s+FROM\s+(\w+)\s*$", RegexOptions.IgnoreCase);
            if (!match.Success)
            {
                throw new ArgumentException("Invalid query " + query);
            }
            string property = match.Groups[1].Value;
            string folder = Environment.GetEnvironmentVariable("DMI_ID_FOLDER") ?? "/sys/class/dmi/id";
            string file;
            // Only the four mapped class.property pairs are answered, each as a trimmed string.
            // Any other pair, or a missing file, gives an empty collection, where WMI returns the
            // class's instances.
            if (DmiFiles.TryGetValue(match.Groups[2].Value + "." + property, out file) && File.Exists(Path.Combine(folder, file)))
            {
                ManagementBaseObject device = new ManagementBaseObject();
                device.Properties.Add(new PropertyData() { Name = property, Value = File.ReadAllText(Path.Combine(folder, file)).Trim() });
                collection.Add(device);
            }
            return collection;
        }

        public void Dispose()
        {
        }
    }
}

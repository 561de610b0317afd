// Stand-in for Windows' sc.exe and the Service Control Manager's service database, for hosts that
// have neither: "sc qc NAME" and "sc config NAME start=|binpath= VALUE" on services kept one small
// text file each in a folder under the temp path.
using System;
using System.Collections.Generic;
using System.IO;

namespace Sc
{
    public class ServiceRecord
    {
        private static readonly string Folder = Path.Combine(Path.GetTempPath(), "sllsetter-services");

        public string Name;
        public int StartType;
        public int Status;
        public string BinaryPath;

        private static string FileOf(string name)
        {
            // Service names match ignoring case, as on Windows.
            return Path.Combine(Folder, name.ToLowerInvariant() + ".service");
        }

        public static ServiceRecord Find(string name)
        {
            if (!File.Exists(FileOf(name)))
                return null;
            string[] lines = File.ReadAllLines(FileOf(name));
            return new ServiceRecord { Name = lines[0], StartType = int.Parse(lines[1]), Status = int.Parse(lines[2]), BinaryPath = lines[3] };
        }

        public static List<ServiceRecord> All()
        {
            List<ServiceRecord> records = new List<ServiceRecord>();
            if (Directory.Exists(Folder))
                foreach (string file in Directory.GetFiles(Folder, "*.service"))
                    records.Add(Find(Path.GetFileNameWithoutExtension(file)));
            return records;
        }

        public void Save()
        {
            Directory.CreateDirectory(Folder);
            File.WriteAllLines(FileOf(Name), new[] { Name, StartType.ToString(), Status.ToString(), BinaryPath });
        }

        public static void Delete(string name)
        {
            File.Delete(FileOf(name));
        }
    }

    public class Program
    {
        // sc's start= values, indexed by start type 0 to 4.
        private static readonly string[] StartTypes = { "boot", "system", "auto", "demand", "disabled" };

        public static int Main(string[] args)
        {
            ServiceRecord record = args.Length > 1 ? ServiceRecord.Find(args[1]) : null;
            if (record == null)
            {
                Console.WriteLine("[SC] OpenService FAILED 1060:");
                Console.WriteLine();
                Console.WriteLine("The specified service does not exist as an installed service.");
                return 1060;
            }
            // Any first argument other than qc is handled as config here, while the real sc has
            // many other commands.
            if (args[0] == "qc")
            {
                string type = StartTypes[record.StartType].ToUpperInvariant();
                Console.WriteLine("[SC] QueryServiceConfig SUCCESS");
                Console.WriteLine();
                // Prints only the name, start type and binary path, while the real sc qc also
                // prints the service type, error control, display name, dependencies and start
                // account.
                Console.WriteLine("SERVICE_NAME: " + record.Name);
                Console.WriteLine("        START_TYPE         : " + record.StartType + "   " + (record.StartType == 4 ? type : type + "_START"));
                Console.WriteLine("        BINARY_PATH_NAME   : " + record.BinaryPath);
                return 0;
            }
            for (int i = 2; i + 1 < args.Length; i += 2)
            {
                if (args[i] == "start=")
                    record.StartType = Array.IndexOf(StartTypes, args[i + 1]);
                else if (args[i] == "binpath=")
                    record.BinaryPath = args[i + 1];
            }
            record.Save();
            Console.WriteLine("[SC] ChangeServiceConfig SUCCESS");
            return 0;
        }
    }
}

// Stand-in for the host program: does the host's part and no more.
//   gui <username> <password>      signs the user in, opens the plug-in's window and runs the message loop until it closes
//   lotto <CodiceMinsan> <codiceMwVaccino> <codiceAsl> <patientId hex> <userId hex>
//   vaccinazioni <xml file> <patientId hex> <userId hex> <date dd/MM/yyyy> <username> <password>
//                                  call the FlussiCom class as the host does and print what it returns
//                                  (the host hands ids in hex form, two digits a character: user 1 is 31, patient 1001 is 31303031)
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Elvetia.Selrivo;

namespace HostProgram
{
    public static class Program
    {
        [STAThread]
        public static int Main(string[] args)
        {
            switch (args.FirstOrDefault())
            {
                case "gui":
                    var database = new DAO.Millewin.Millewin();
                    if (!database.Connetti("", string.Empty, args[1], args[2], null))
                    {
                        Console.Error.WriteLine("Sign-in refused");
                        return 1;
                    }
                    FlussiGUI.OpenGUI(database);
                    Application.Run(Application.OpenForms[0]);
                    database.Disconnetti();
                    return 0;
                case "lotto":
                    Console.WriteLine(CallFlussiCom("GetLotto", args.Skip(1).Take(5).ToArray()));
                    return 0;
                case "vaccinazioni":
                    Console.WriteLine(CallFlussiCom("SendPatientImmunizations", new object[] { File.ReadAllText(args[1]) }.Concat(args.Skip(2).Take(5)).ToArray()));
                    return 0;
                default:
                    Console.Error.WriteLine("usage: HostProgram gui <username> <password> | lotto <CodiceMinsan> <codiceMwVaccino> <codiceAsl> <patientId hex> <userId hex> | vaccinazioni <xml file> <patientId hex> <userId hex> <date dd/MM/yyyy> <username> <password>");
                    return 2;
            }
        }

        /// <summary>
        /// Creates the class registered as FlussiCom, as COM does, and calls it late-bound.
        /// </summary>
        public static object CallFlussiCom(string method, object[] arguments)
        {
            Type type = typeof(FlussiGUI).Assembly.GetTypes().Single(t => t.GetCustomAttribute<ProgIdAttribute>()?.Value == "FlussiCom");
            object flussiCom = Activator.CreateInstance(type);
            return type.InvokeMember(method, BindingFlags.InvokeMethod, null, flussiCom, arguments);
        }
    }
}

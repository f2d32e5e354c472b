// Does the server-management host's part for 006: loads the plug-in assembly, creates each type
// that implements IManagedServerProduct and prints the properties the host reads.
using System;
using System.IO;
using System.Reflection;
using Sage.Sim.Shared.ManagedServerProducts;

namespace STOManagedServerHost
{
    internal static class Program
    {
        private static int Main(string[] args)
        {
            // A first argument replaces the assembly path. With no arguments, Sage.SIM.STO.dll
            // next to the executable is loaded.
            string path = args.Length > 0 ? args[0] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Sage.SIM.STO.dll");
            Assembly assembly = Assembly.LoadFrom(path);
            int found = 0;
            foreach (Type type in assembly.GetTypes())
            {
                // IsAssignableFrom also matches the interface itself. The IsAbstract test drops
                // it, together with abstract classes, because CreateInstance cannot build either.
                if (type.IsAbstract || !typeof(IManagedServerProduct).IsAssignableFrom(type))
                    continue;

                // CreateInstance needs a public parameterless constructor on each matching type.
                IManagedServerProduct product = (IManagedServerProduct)Activator.CreateInstance(type);
                Console.WriteLine(type.FullName);
                Console.WriteLine("  ProductId:        " + product.ProductId);
                Console.WriteLine("  FriendlyName:     " + product.FriendlyName);
                Console.WriteLine("  SupportedVersion: " + product.SupportedVersion);
                Console.WriteLine("  CustomerId:       " + product.CustomerId);
                found++;
            }

            // The exit code is 0 when at least one product was printed and 1 when none was found.
            return found > 0 ? 0 : 1;
        }
    }
}

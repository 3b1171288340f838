using System;
using System.Linq;

namespace torneTec.EIF.Datamanager.Opcode.Example
{
    /// <summary>
    /// The start: dotnet run --project example -- ADDRESS HEXBYTES [NAME ARGUMENT...]
    /// decodes the bytes at the address and prints each opcode's address, name, length and code, then encodes one opcode by name.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.WriteLine("usage: ADDRESS HEXBYTES [NAME ARGUMENT...]   e.g. 0x100 1A05200430FF0000FFFF LDI 3 0x42");
                return 1;
            }
            var start = new Start();
            start.DefineOpcodeSet();
            ulong address = Convert.ToUInt64(args[0], args[0].StartsWith("0x") ? 16 : 10);
            var bytes = Enumerable.Range(0, args[1].Length / 2).Select(i => Convert.ToByte(args[1].Substring(2 * i, 2), 16)).ToList();
            foreach (var opcode in start.Decode(address, bytes))
            {
                Console.WriteLine(start.Describe(opcode));
            }
            if (args.Length > 2)
            {
                var encoded = start.Encode(address, args[2], args.Skip(3).ToArray());
                Console.WriteLine(encoded == null ? "encoding failed" : "encoded: " + start.Describe(encoded));
            }
            return 0;
        }
    }
}

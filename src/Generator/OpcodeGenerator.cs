/*
 * Forwards opcode generation requests to a function-level generator built from two containers
 * passed at construction. GenerateMultiple1 matches the arguments against six accepted shapes and
 * hands each shape to the matching Generate overload. An unmatched shape is logged and answered
 * with a single null entry.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TorneTec.Hbc.Data;
using TorneTec.Hbc.Data.Helpers.Generator;

namespace torneTec.EIF.Datamanager.Opcode.Generator
{
  using Container = torneTec.EIF.Container.Container;
  public class OpcodeGenerator : GeneratorBase<IObjectBase>
  {
    private Function.OpcodeGenerator Generator;
    /// <summary>
    /// Returned on a schema mismatch, so callers receive one null element rather than an empty
    /// sequence.
    /// </summary>
    private readonly IEnumerable<IObjectBase> iEnErrorReturn = new IObjectBase[] { null };
    /// <summary>
    /// Supplies the ulong list for schema 0, which carries none; every such call shares this one
    /// instance.
    /// </summary>
    private List<ulong> EmptyList = new List<ulong>();
    private static readonly Type[][] ParameterSets =
    {
      new [] {typeof(ulong), typeof(IList<byte>), typeof(ulong)}
      , new [] {typeof(ulong), typeof(IList<byte>), typeof(ulong), typeof(IList<ulong>)}
      , new [] {typeof(ulong), typeof(string), typeof(IList<string>)}
      , new [] { typeof(IObjectBase), typeof(IList<string>) }
      , new[] { typeof(ulong), typeof(IEnumerable<IObjectBase>) }
      , new[] { typeof(IEnumerable<IObjectBase>) }
    };

    public OpcodeGenerator(IList args)
    {
      // args[0] must hold the handle container and args[1] the flags container.
      Container Handle = (Container)args[0];
      Container Flags = (Container)args[1];

      Generator = new Function.OpcodeGenerator(Handle, Flags);
    }

    public override IEnumerable<IObjectBase> GenerateMultiple1(int nCount, IList args)
    {
      int tSchemaResult = Tools.ArgumentParser.CheckArgumentSchema(args, ParameterSets);

      switch (tSchemaResult)
      {
        case 0:
          // The third argument arrives as ulong and is narrowed to int for the call.
          return Generator.Generate(nCount, (ulong)args[0], (IList<byte>)args[1], (int)(ulong)args[2], EmptyList);

        case 1:
          return Generator.Generate(nCount, (ulong)args[0], (IList<byte>)args[1], (int)(ulong)args[2], (IList<ulong>)args[3]);

        case 2:
          return Generator.Generate(nCount, (ulong)args[0], (string)args[1], (IList<string>)args[2]);

        case 3:
          return Generator.Generate(nCount, (IObjectBase)args[0], (IList<string>)args[1]);

        case 4:
          // Schemas 4 and 5 ignore nCount. Schema 4 passes the object list first and the ulong
          // second, the reverse of their order in args.
          return Generator.Generate((IEnumerable<IObjectBase>)args[1], (ulong)args[0]);

        case 5:
          return Generator.Generate((IEnumerable<IObjectBase>)args[0]);
          
        default:
          Console.WriteLine("{0}: Detected generator call with invalid parameter set", ToString());
          return iEnErrorReturn;
      }
    }

    public override string ToString()
    {
      return "torneTec_EIF_Opcode";
    }
  }
}

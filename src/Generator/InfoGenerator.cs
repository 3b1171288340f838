/*
 * Creates opcode info objects through the kernel's generator of the same name and fills them from
 * one fixed sixteen-argument list. The constructor stores both Access objects and resolves each
 * kernel field accessor, the format and parameter relations and the kernel generator once.
 * Generate1 then checks the arguments, asks the kernel for a blank object, writes each field and
 * links the relations. GenerateMultiple1 repeats Generate1 with the same arguments for a batch.
 * Failures are written to the console and come back as null results.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TorneTec.Hbc.Data;
using TorneTec.Hbc.Data.Helpers.DataAccessor;
using TorneTec.Hbc.Data.Helpers.Generator;
using TorneTec.Hbc.Data.Helpers.RelationAccessor;
using TorneTec.Hbc.Data.Management;
using torneTec.EIF.Datamanager.Opcode.Entities;
using torneTec.EIF.Dataobject.Definitions.Opcode;
using torneTec.EIF.Tools;

namespace torneTec.EIF.Datamanager.Opcode.Generator
{
  [TorneTec.Hbc.Data.Management.Generator("torneTec_EIF_Opcode_Info")]
  public class InfoGenerator : GeneratorBase<IObjectBase>
  {
    private Access dataKernel;
    private Access dataManagement;

    private IDataAccessor<string> iDatKernelName;
    private IDataAccessor<uint> iDatKernelFlags;
    private IDataAccessor<string> iDatKernelFormatName;
    private IDataAccessor<IList<byte>> iDatKernelCode;
    private IDataAccessor<string> iDatKernelActionPrepare;
    private IDataAccessor<string> iDatKernelActionExecute;
    private IDataAccessor<string> iDatKernelActionPost;
    private IDataAccessor<string> iDatKernelActionConditionPositive;
    private IDataAccessor<string> iDatKernelActionConditionNegative;
    private IDataAccessor<string> iDatKernelActionSkip;
    private IDataAccessor<string> iDatKernelActionGenerate;
    private IDataAccessor<string> iDatKernelActionValidate;
    private IDataAccessor<string> iDatKernelSequenceName;
    private IDataAccessor<IList<string>> iDatKernelSequenceArguments;

    private IRelationAccessor iRelKernelFormat;
    private IRelationAccessor iRelKernelParameter;

    private IGenerator<IObjectBase> iGenKernelInfo;

    /// <summary>
    /// Only one schema is accepted, so a matching call yields index 0. The positions here fix what
    /// each args entry means in Generate1: for example, args[2] is a Flags value and args[12] is
    /// the format object.
    /// </summary>
    private static readonly Type[][] ParameterSets =
    {
      new [] { typeof(string), typeof(IList<byte>), typeof(Flags), typeof(string), typeof(string), typeof(string), typeof(string), typeof(string), typeof(string), typeof(string), typeof(string), typeof(string), typeof(IObjectBase), typeof(string), typeof(IList<string>), typeof(IList<IObjectBase>) }
    };

    #region Initialization

    public InfoGenerator(IInitializationInfo initInfo)
    {
      dataKernel = initInfo.BaseAccess;
      dataManagement = initInfo.Access;
      InitAccessors();
    }

    private void InitAccessors()
    {
      iDatKernelName = dataKernel.DataAspect.GetDataAccessor<string>("Name");
      iDatKernelFlags = dataKernel.DataAspect.GetDataAccessor<uint>("Flags");
      iDatKernelFormatName = dataKernel.DataAspect.GetDataAccessor<string>("FormatName");
      iDatKernelCode = dataKernel.DataAspect.GetDataAccessor<IList<byte>>("Code");
      iDatKernelActionPrepare = dataKernel.DataAspect.GetDataAccessor<string>("ActionPrepare");
      iDatKernelActionExecute = dataKernel.DataAspect.GetDataAccessor<string>("ActionExecute");
      iDatKernelActionPost = dataKernel.DataAspect.GetDataAccessor<string>("ActionPost");
      iDatKernelActionConditionPositive = dataKernel.DataAspect.GetDataAccessor<string>("ActionConditionPositive");
      iDatKernelActionConditionNegative = dataKernel.DataAspect.GetDataAccessor<string>("ActionConditionNegative");
      iDatKernelActionSkip = dataKernel.DataAspect.GetDataAccessor<string>("ActionSkip");
      iDatKernelActionGenerate = dataKernel.DataAspect.GetDataAccessor<string>("ActionGenerate");
      iDatKernelActionValidate = dataKernel.DataAspect.GetDataAccessor<string>("ActionValidate");
      iDatKernelSequenceName = dataKernel.DataAspect.GetDataAccessor<string>("SequenceName");
      iDatKernelSequenceArguments = dataKernel.DataAspect.GetDataAccessor<IList<string>>("SequenceArguments");

      iRelKernelFormat = dataKernel.DataAspect.GetRelationAccessor("torneTec_EIF_Opcode_Format");
      iRelKernelParameter = dataKernel.DataAspect.GetRelationAccessor("torneTec_EIF_Opcode_Parameter");

      // This kernel-level generator allocates the objects; this class only fills in their fields
      // and relations afterwards.
      iGenKernelInfo = dataKernel.DataAspect.GetGenerator<IObjectBase>("torneTec_EIF_Opcode_Info");
    }

    #endregion
    #region Generator

    public IObjectBase Generate1(IList args)
    {
      IObjectBase objectBase = null;

      // A negative result means args matched no entry of ParameterSets, and then nothing is
      // generated.
      int iSchemaResult = ArgumentParser.CheckArgumentSchema(args, ParameterSets);
      if (iSchemaResult < 0)
      {
        Console.WriteLine("{0}: Detected generator call with invalid parameter set", ToString());
        return null;
      }

      string name = null;
      IList<byte> code = null;
      Flags flags = Flags.None;
      string formatName = null;
      string actionPrepare = null;
      string actionExecute = null;
      string actionPost = null;
      string actionConditionPositive = null;
      string actionConditionNegative = null;
      string actionSkip = null;
      string actionGenerate = null;
      string actionValidate = null;
      IObjectBase format = null;
      string sequenceName = null;
      IList<string> sequenceArguments = null;
      IList<IObjectBase> parameters = null;

      switch (iSchemaResult)
      {
        // The casts follow the schema order, which differs from the order of the field writes
        // below: code is second here but written fourth.
        case 0:
          name = (string)args[0];
          code = (IList<byte>)args[1];
          flags = (Flags)args[2];
          formatName = (string)args[3];
          actionPrepare = (string)args[4];
          actionExecute = (string)args[5];
          actionPost = (string)args[6];
          actionConditionPositive = (string)args[7];
          actionConditionNegative = (string)args[8];
          actionSkip = (string)args[9];
          actionGenerate = (string)args[10];
          actionValidate = (string)args[11];
          format = (IObjectBase)args[12];
          sequenceName = (string)args[13];
          sequenceArguments = (IList<string>)args[14];
          parameters = (IList<IObjectBase>)args[15];
          break;
        // Any other schema index has no unpacking and yields null, the same as a failed check.
        default:
          return null;
      }

      // Allocation comes only after the schema check and unpacking, so a rejected argument list
      // never creates a kernel object.
      objectBase = iGenKernelInfo.Generate();
      if (objectBase == null)
      {
        Console.WriteLine("{0}: Error in generating new object", ToString());
        return null;
      }

      iDatKernelName.SetValue(objectBase, name);
      // The kernel stores flags as uint, so the Flags enum is written as its underlying number.
      iDatKernelFlags.SetValue(objectBase, (uint)flags);
      iDatKernelFormatName.SetValue(objectBase, formatName);
      iDatKernelCode.SetValue(objectBase, code);
      iDatKernelActionPrepare.SetValue(objectBase, actionPrepare);
      iDatKernelActionExecute.SetValue(objectBase, actionExecute);
      iDatKernelActionPost.SetValue(objectBase, actionPost);
      iDatKernelActionConditionPositive.SetValue(objectBase, actionConditionPositive);
      iDatKernelActionConditionNegative.SetValue(objectBase, actionConditionNegative);
      iDatKernelActionSkip.SetValue(objectBase, actionSkip);
      iDatKernelActionGenerate.SetValue(objectBase, actionGenerate);
      iDatKernelActionValidate.SetValue(objectBase, actionValidate);

      iDatKernelSequenceName.SetValue(objectBase, sequenceName);
      // A null argument list is replaced by an empty list, so this field is not left null here;
      // the string fields keep null exactly as passed.
      iDatKernelSequenceArguments.SetValue(objectBase, sequenceArguments ?? new List<string>());

      // Parameters are linked before the format. Both relations receive the new object as the
      // second argument, and a null parameters or format value is passed on as given.
      iRelKernelParameter.Add(parameters, objectBase);

      iRelKernelFormat.Add(format, objectBase);

      return objectBase;
    }

    public override IEnumerable<IObjectBase> GenerateMultiple1(int nCount, IList args)
    {
      List<IObjectBase> listNewObjects = new List<IObjectBase>();
      // Each pass generates a separate object from the same args. A failed call adds null to the
      // list instead of stopping, so a positive nCount gives exactly nCount entries, and zero or a
      // negative count gives an empty list.
      for (int iCurrentObject = 0; iCurrentObject < nCount; iCurrentObject++)
      {
        listNewObjects.Add(Generate1(args));
      }
      return listNewObjects;
    }

    public override string ToString()
    {
      // The same name appears in the generator attribute and prefixes this class's console error
      // messages.
      return "torneTec_EIF_Opcode_Info";
    }

    #endregion
  }
}

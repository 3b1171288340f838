/*
 * Exposes the fields of one opcode object as named read and write functions of a function
 * processor, and wraps each value it reads in the generic type T. The constructor resolves every
 * data and relation accessor once, fixes the byte-order flags used for bit conversion, and then
 * calls RegisterFunctions, which binds the "opc" names to the private getters and setters. Every
 * call asks OpcodeProvider for the current opcode object, so the functions act on whichever object
 * the provider returns at that moment. Reading "opc" turns the raw code bytes into a number.
 * Writing it merges the given number with the kernel code under the kernel mask before storing the
 * bytes. The memory address and size setters keep a value and its valid flag in step, and mark the
 * Flags field when a valid value is replaced.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using torneTec.EIF.Tools.Dataaspect;
using TorneTec.Hbc.Data;
using torneTec.Common.Foundation.FundamentalTypes;

using torneTec.EIF.Action;

namespace torneTec.EIF.Action
{
    using Container = torneTec.EIF.Container.Container;
    /// <summary>
    /// T is the type each getter wraps its 64-bit result in through ValueType.New&lt;T&gt;. The
    /// instance holds only accessors and flags, and the opcode data itself stays in the objects
    /// that OpcodeProvider hands out.
    /// </summary>
    public class FunctionProcessorOpcode<T> : FunctionProcessorBase where T : ValueType
    {
        /// <summary>
        /// Invoked anew on each read or write, so no opcode object is kept between calls.
        /// </summary>
        private Func<IObjectBase> OpcodeProvider;

        /// <summary>
        /// These are the code bytes of the opcode object itself. The kernel code and mask below are
        /// read from related kernel objects, through the "DataKernel" access unless the handle
        /// overrides them.
        /// </summary>
        private IDataAccessor<IList<byte>> iDatOpcode;
        private IDataAccessor<IList<byte>> iDatKernelOpcode;
        private IDataAccessor<IList<byte>> iDatKernelMask;

        /// <summary>
        /// Each next-address value has a matching bool accessor, and the getters report Invalid
        /// when that bool is false.
        /// </summary>
        private IDataAccessor<UInt64> iDatAddressNext;
        private IDataAccessor<bool> iDatAddressNextValid;
        private IDataAccessor<UInt64> iDatAddressNextPositive;
        private IDataAccessor<bool> iDatAddressNextPositiveValid;
        private IDataAccessor<UInt64> iDatAddressNextNegative;
        private IDataAccessor<bool> iDatAddressNextNegativeValid;

        /// <summary>
        /// The plain address has no valid flag, while each memory address and size below has one
        /// that its setter writes together with the value.
        /// </summary>
        private IDataAccessor<UInt64> iDatAddress;
        private IDataAccessor<UInt64> iDatAddressMemRead;
        private IDataAccessor<UInt64> iDatAddressMemWrite;
        private IDataAccessor<UInt64> iDatSizeMemRead;
        private IDataAccessor<UInt64> iDatSizeMemWrite;
        private IDataAccessor<bool> iDatAddressMemReadValid;
        private IDataAccessor<bool> iDatAddressMemWriteValid;
        private IDataAccessor<bool> iDatSizeMemReadValid;
        private IDataAccessor<bool> iDatSizeMemWriteValid;
        /// <summary>
        /// All four memory setters OR bit 0x08000000 into this field when they replace a valid
        /// value with a different one.
        /// </summary>
        private IDataAccessor<UInt32> iDatFlags;

        /// <summary>
        /// SetOpcodeContent walks these relations. The info relation leads from the opcode to its
        /// kernel info object, and the format relation leads from that object to the kernel format
        /// object.
        /// </summary>
        private IRelationAccessor iRelOpcodeInfo;
        private IRelationAccessor iRelOpcodeFormat;

        /// <summary>
        /// Byte-order choice read from the flags container; it is consulted only when the
        /// BitHandler flags carry no endian bit of their own.
        /// </summary>
        public enum Flags
        {
            none = 0,
            endian_little = 1,
            endian_big = 2,
        }

        private Flags FlagsLocal;
        /// <summary>
        /// Passed to every BitHandler.ConvertValueU call, so reads and writes of "opc" use the same
        /// conversion.
        /// </summary>
        private torneTec.EIF.Tools.Dataaspect.BitHandler.Flags BithandlerFlags;

        /// <summary>
        /// Handle supplies the accessor overrides and both Access objects, and the Flags container
        /// supplies both flag sets. RegisterFunctions runs last, so no bound function can run
        /// before the fields are assigned.
        /// </summary>
        public FunctionProcessorOpcode(Container Handle, Func<IObjectBase> OpcodeProvider, Container Flags) : base()
        {
            this.OpcodeProvider = OpcodeProvider;

            // The default Access serves the opcode's own fields; the one named "DataKernel" serves
            // the kernel code and mask.
            Access iAccessAspekt = Handle.Get<Access>();
            Access iAccessData = Handle.Get<Access>("DataKernel");

            // Every field below follows this pattern: a handle entry with the given name wins, and
            // the data aspect supplies the accessor only when that entry is null. The kernel code
            // line uses the same name "Code" as this line, but looks it up through the kernel
            // Access.
            this.iDatOpcode =     Handle.Get<IDataAccessor<IList<byte>>>("Code")        ?? iAccessAspekt.DataAspect.GetDataAccessor<IList<byte>>("Code");
            this.iDatKernelOpcode = Handle.Get<IDataAccessor<IList<byte>>>("KernelCode") ?? iAccessData.DataAspect.GetDataAccessor<IList<byte>>("Code");
            this.iDatKernelMask = Handle.Get<IDataAccessor<IList<byte>>>("Mask")          ?? iAccessData.DataAspect.GetDataAccessor<IList<byte>>("Mask");
	
            this.iDatAddressNext      = Handle.Get<IDataAccessor<UInt64>>("AddressNext")     ?? iAccessAspekt.DataAspect.GetDataAccessor<UInt64>("AddressNext");
            this.iDatAddressNextValid = Handle.Get<IDataAccessor<bool>>("AddressNextValid") ?? iAccessAspekt.DataAspect.GetDataAccessor<bool>("AddressNextValid");
            this.iDatAddressNextPositive      = Handle.Get<IDataAccessor<UInt64>>("AddressNextPositive")     ?? iAccessAspekt.DataAspect.GetDataAccessor<UInt64>("AddressNextPositive");
            this.iDatAddressNextPositiveValid = Handle.Get<IDataAccessor<bool>>("AddressNextPositiveValid") ?? iAccessAspekt.DataAspect.GetDataAccessor<bool>("AddressNextPositiveValid");
            this.iDatAddressNextNegative      = Handle.Get<IDataAccessor<UInt64>>("AddressNextNegative")     ?? iAccessAspekt.DataAspect.GetDataAccessor<UInt64>("AddressNextNegative");
            this.iDatAddressNextNegativeValid = Handle.Get<IDataAccessor<bool>>("AddressNextNegativeValid") ?? iAccessAspekt.DataAspect.GetDataAccessor<bool>("AddressNextNegativeValid");

            this.iDatAddress          = Handle.Get<IDataAccessor<UInt64>>("Address")          ?? iAccessAspekt.DataAspect.GetDataAccessor<UInt64>("Address");
            this.iDatAddressMemRead  = Handle.Get<IDataAccessor<UInt64>>("AddressMemRead")  ?? iAccessAspekt.DataAspect.GetDataAccessor<UInt64>("AddressMemRead");
            this.iDatAddressMemWrite = Handle.Get<IDataAccessor<UInt64>>("AddressMemWrite") ?? iAccessAspekt.DataAspect.GetDataAccessor<UInt64>("AddressMemWrite");
            this.iDatSizeMemRead  = Handle.Get<IDataAccessor<UInt64>>("SizeMemRead")  ?? iAccessAspekt.DataAspect.GetDataAccessor<UInt64>("SizeMemRead");
            this.iDatSizeMemWrite = Handle.Get<IDataAccessor<UInt64>>("SizeMemWrite") ?? iAccessAspekt.DataAspect.GetDataAccessor<UInt64>("SizeMemWrite");

            this.iDatAddressMemReadValid  = Handle.Get<IDataAccessor<bool>>("AddressMemReadValid")  ?? iAccessAspekt.DataAspect.GetDataAccessor<bool>("AddressMemReadValid");
            this.iDatAddressMemWriteValid = Handle.Get<IDataAccessor<bool>>("AddressMemWriteValid") ?? iAccessAspekt.DataAspect.GetDataAccessor<bool>("AddressMemWriteValid");
            this.iDatSizeMemReadValid     = Handle.Get<IDataAccessor<bool>>("SizeMemReadValid")     ?? iAccessAspekt.DataAspect.GetDataAccessor<bool>("SizeMemReadValid");
            this.iDatSizeMemWriteValid    = Handle.Get<IDataAccessor<bool>>("SizeMemWriteValid")    ?? iAccessAspekt.DataAspect.GetDataAccessor<bool>("SizeMemWriteValid");

            this.iDatFlags            = Handle.Get<IDataAccessor<UInt32>>("Flags")    ?? iAccessAspekt.DataAspect.GetDataAccessor<UInt32>("Flags");

            // Relation accessors follow the same order, handle entry first and then the aspect,
            // and the handle is passed along to the aspect.
            this.iRelOpcodeInfo = Handle.Get<IRelationAccessor>("torneTec_EIF_Opcode_Info")     ?? iAccessAspekt.DataAspect.GetRelationAccessor("torneTec_EIF_Opcode_Info", Handle);
            this.iRelOpcodeFormat = Handle.Get<IRelationAccessor>("torneTec_EIF_Opcode_Format") ?? iAccessAspekt.DataAspect.GetRelationAccessor("torneTec_EIF_Opcode_Format", Handle);

            this.FlagsLocal = Flags.Get<Flags>();
            this.BithandlerFlags = Flags.Get<BitHandler.Flags>();

            // A conversion is chosen here only when neither BitHandler endian bit is set, and the
            // assignment replaces the whole BitHandler flag value. Example: local endian_big gives
            // the big-to-little conversion, while local none or endian_little gives little-to-big.
            if((this.BithandlerFlags & (BitHandler.Flags.endian_big | BitHandler.Flags.endian_little)) == 0)
            {
                if(0 < (this.FlagsLocal & FunctionProcessorOpcode<T>.Flags.endian_big))
                {
                    this.BithandlerFlags = BitHandler.Flags.convert_from_end_big_2_end_little;
                }
                else
                {
                    this.BithandlerFlags = BitHandler.Flags.convert_from_end_little_2_end_big;
                }
            }

            RegisterFunctions();
        }

        /// <summary>
        /// Names are dotted paths under "opc". "opc.address" gets a read function only, so the
        /// plain address cannot be written through this processor.
        /// </summary>
        protected void RegisterFunctions()
        {
            this.RegisterReadFunction("opc"                          , GetOpcodeContent);
            this.RegisterReadFunction("opc.address"                  , GetOpcodeAddress);
            this.RegisterReadFunction("opc.address.next"             , GetOpcodeAddressNext);
            this.RegisterReadFunction("opc.address.next.positive"    , GetOpcodeAddressNextPositive);
            this.RegisterReadFunction("opc.address.next.negative"    , GetOpcodeAddressNextNegative);
            this.RegisterReadFunction("opc.address.mem.read"         , GetOpcodeAddressMemRead);
            this.RegisterReadFunction("opc.address.mem.write"        , GetOpcodeAddressMemWrite);
            this.RegisterReadFunction("opc.size.mem.read"            , GetOpcodeSizeMemRead);
            this.RegisterReadFunction("opc.size.mem.write"           , GetOpcodeSizeMemWrite);

            this.RegisterWriteFunction("opc"                         , SetOpcodeContent);
            this.RegisterWriteFunction("opc.address.next"            , SetOpcodeAddressNext);
            this.RegisterWriteFunction("opc.address.next.positive"   , SetOpcodeAddressNextPositive);
            this.RegisterWriteFunction("opc.address.next.negative"   , SetOpcodeAddressNextNegative);
            this.RegisterWriteFunction("opc.address.mem.read"        , SetOpcodeAddressMemRead);
            this.RegisterWriteFunction("opc.address.mem.write"       , SetOpcodeAddressMemWrite);
            this.RegisterWriteFunction("opc.size.mem.read"           , SetOpcodeSizeMemRead);
            this.RegisterWriteFunction("opc.size.mem.write"          , SetOpcodeSizeMemWrite);
        }

        /// <summary>
        /// A call with any parameter fails with false and Invalid, a rule every getter here shares.
        /// </summary>
        bool GetOpcodeContent(IFunctionProcessor iFunctionProcessor, IList<ValueType> Parameter, out ValueType Value, Container Flags)
        {
            if (0 != Parameter.Count)
            {
                Value = ValueType.Invalid;

                return false;
            }

            IObjectBase iObjectOpcode = OpcodeProvider();

            IEnumerable<byte> Buffer = this.iDatOpcode.GetValue(iObjectOpcode);

            // The bit length covers the whole buffer, read from bit offset 0. For example, 4 code
            // bytes give 32 bits. The byte order follows BithandlerFlags.
            UInt64 Number = BitHandler.ConvertValueU(Buffer, 0, 0, (uint) (Buffer.Count() * 8), BithandlerFlags);

            Value = ValueType.New<T>(Number);

            return true;
        }

        /// <summary>
        /// Because the plain address has no valid flag, its stored value is returned whenever the
        /// parameter list is empty.
        /// </summary>
        bool GetOpcodeAddress(IFunctionProcessor iFunctionProcessor, IList<ValueType> Parameter, out ValueType Value, Container Flags)
        {
            if (0 != Parameter.Count)
            {
                Value = ValueType.Invalid;

                return false;
            }

            IObjectBase iObjectOpcode = OpcodeProvider();

            UInt64 Number = this.iDatAddress.GetValue(iObjectOpcode);

            Value = ValueType.New<T>(Number);

            return true;
        }

        /// <summary>
        /// Apart from a bad parameter count, failures return true with Invalid. That covers a false
        /// valid flag and any exception thrown while fetching the object or reading either
        /// accessor, which the catch below takes.
        /// </summary>
        bool GetOpcodeAddressNext(IFunctionProcessor iFunctionProcessor, IList<ValueType> Parameter, out ValueType Value, Container Flags)
        {
            if (0 != Parameter.Count)
            {
                Value = ValueType.Invalid;

                return false;
            }

            try
            {
                IObjectBase iObjectOpcode = OpcodeProvider();

                // The address is read only after the flag confirms it, so a value whose flag is
                // false is never returned.
                if (false == this.iDatAddressNextValid.GetValue(iObjectOpcode))
                {
                    Value = ValueType.Invalid;
                    return true;
                }

                UInt64 Number = this.iDatAddressNext.GetValue(iObjectOpcode);

                Value = ValueType.New<T>(Number);

                return true;
            }
            catch
            {
                Value = ValueType.Invalid;

                return true;
            }
        }

        /// <summary>
        /// Same scheme as GetOpcodeAddressNext, applied to the positive-branch fields.
        /// </summary>
        bool GetOpcodeAddressNextPositive(IFunctionProcessor iFunctionProcessor, IList<ValueType> Parameter, out ValueType Value, Container Flags)
        {
            if (0 != Parameter.Count)
            {
                Value = ValueType.Invalid;

                return false;
            }

            try
            {
                IObjectBase iObjectOpcode = OpcodeProvider();

                if (false == this.iDatAddressNextPositiveValid.GetValue(iObjectOpcode))
                {
                    Value = ValueType.Invalid;
                    return true;
                }
                UInt64 Number = this.iDatAddressNextPositive.GetValue(iObjectOpcode);

                Value = ValueType.New<T>(Number);

                return true;
            }
            catch
            {
                Value = ValueType.Invalid;

                return true;
            }
        }

        /// <summary>
        /// Same scheme again, applied to the negative-branch fields. Here the value is read before
        /// its valid flag, and an exception from either read still ends in Invalid with true.
        /// </summary>
        bool GetOpcodeAddressNextNegative(IFunctionProcessor iFunctionProcessor, IList<ValueType> Parameter, out ValueType Value, Container Flags)
        {
            if (0 != Parameter.Count)
            {
                Value = ValueType.Invalid;

                return false;
            }

            try
            {
                IObjectBase iObjectOpcode = OpcodeProvider();

                UInt64 Number = this.iDatAddressNextNegative.GetValue(iObjectOpcode);

                if (false == this.iDatAddressNextNegativeValid.GetValue(iObjectOpcode))
                {
                    Value = ValueType.Invalid;
                    return true;
                }

                Value = ValueType.New<T>(Number);

                return true;
            }
            catch
            {
                Value = ValueType.Invalid;

                return true;
            }
        }

        /// <summary>
        /// The valid flag gates the value as in the next-address getters. There is no catch here,
        /// so an exception from the provider or the accessors reaches the caller.
        /// </summary>
        bool GetOpcodeAddressMemRead(IFunctionProcessor iFunctionProcessor, IList<ValueType> Parameter, out ValueType Value, Container Flags)
        {
            if (0 != Parameter.Count)
            {
                Value = ValueType.Invalid;

                return false;
            }

            IObjectBase iObjectOpcode = OpcodeProvider();

            if(false == this.iDatAddressMemReadValid.GetValue(iObjectOpcode))
            {
                Value = ValueType.Invalid;
                return true;
            }

            UInt64 Number = this.iDatAddressMemRead.GetValue(iObjectOpcode);

            Value = ValueType.New<T>(Number);

            return true;
        }

        /// <summary>
        /// Mirrors GetOpcodeAddressMemRead for the memory write address.
        /// </summary>
        bool GetOpcodeAddressMemWrite(IFunctionProcessor iFunctionProcessor, IList<ValueType> Parameter, out ValueType Value, Container Flags)
        {
            if (0 != Parameter.Count)
            {
                Value = ValueType.Invalid;

                return false;
            }

            IObjectBase iObjectOpcode = OpcodeProvider();

            if (false == this.iDatAddressMemWriteValid.GetValue(iObjectOpcode))
            {
                Value = ValueType.Invalid;
                return true;
            }

            UInt64 Number = this.iDatAddressMemWrite.GetValue(iObjectOpcode);

            Value = ValueType.New<T>(Number);

            return true;
        }

        /// <summary>
        /// Mirrors GetOpcodeAddressMemRead for the memory read size.
        /// </summary>
        bool GetOpcodeSizeMemRead(IFunctionProcessor iFunctionProcessor, IList<ValueType> Parameter, out ValueType Value, Container Flags)
		{
            if (0 != Parameter.Count)
            {
                Value = ValueType.Invalid;

                return false;
            }

            IObjectBase iObjectOpcode = OpcodeProvider();

            if (false == this.iDatSizeMemReadValid.GetValue(iObjectOpcode))
            {
                Value = ValueType.Invalid;
                return true;
            }

            UInt64 Number = this.iDatSizeMemRead.GetValue(iObjectOpcode);

            Value = ValueType.New<T>(Number);

            return true;
        }

        /// <summary>
        /// Mirrors GetOpcodeAddressMemRead for the memory write size.
        /// </summary>
        bool GetOpcodeSizeMemWrite(IFunctionProcessor iFunctionProcessor, IList<ValueType> Parameter, out ValueType Value, Container Flags)
        {
            if (0 != Parameter.Count)
            {
                Value = ValueType.Invalid;

                return false;
            }

            IObjectBase iObjectOpcode = OpcodeProvider();

            if (false == this.iDatSizeMemWriteValid.GetValue(iObjectOpcode))
            {
                Value = ValueType.Invalid;
                return true;
            }

            UInt64 Number = this.iDatSizeMemWrite.GetValue(iObjectOpcode);

            Value = ValueType.New<T>(Number);

            return true;
        }

        /// <summary>
        /// Stores a new opcode value by blending it into the kernel code. Bits set in the kernel
        /// mask come from the kernel code, and the remaining bits come from Value.
        /// </summary>
        bool SetOpcodeContent(IFunctionProcessor iFunctionProcessor, IList<ValueType> Parameter, ValueType Value, Container Flags)
        {
            if (0 != Parameter.Count)
            {
                return false;
            }

            // A Value that casts to false is accepted with true, and nothing is written.
            if(false == (bool) Value)
            {
                return true;
            }

            IObjectBase iObjectOpcode = OpcodeProvider();

            // Only the first child of each relation is used, along the chain opcode, kernel info,
            // kernel format; any further children are ignored.
            IObjectBase ObjectKernelInfo = this.iRelOpcodeInfo.Children(iObjectOpcode).FirstOrDefault();
            IObjectBase ObjectKernelFormat = this.iRelOpcodeFormat.Children(ObjectKernelInfo).FirstOrDefault();

            // The code comes from the info object and the mask from the format object, each read
            // through its own kernel accessor.
            IEnumerable<byte> BufferKernelCode = this.iDatKernelOpcode.GetValue(ObjectKernelInfo);
            IEnumerable<byte> BufferKernelMask = this.iDatKernelMask.GetValue(ObjectKernelFormat);

            // Value is expanded to as many bits as the kernel code has bytes, in the same byte
            // order GetOpcodeContent reads with. For example, 2 kernel bytes give 16 bits.
            IEnumerable<byte> BufferContent = BitHandler.ConvertValueU((UInt64) Value, 0, 0, (UInt32) (BufferKernelCode.Count() * 8), BithandlerFlags);

            IEnumerator<byte> ByteEnumeratorBufferKC = BufferKernelCode.GetEnumerator();
            IEnumerator<byte> ByteEnumeratorBufferKM = BufferKernelMask.GetEnumerator();
            List<byte> ListOfBytes = new List<byte>();

            ByteEnumeratorBufferKC.Reset();
            ByteEnumeratorBufferKM.Reset();

            // Walks the three sequences in step and stops at the shortest. The stored code is
            // therefore no longer than any of the content, kernel code or mask.
            foreach (byte byteBufferContent in BufferContent)
            {
                if (false == ByteEnumeratorBufferKC.MoveNext() || false == ByteEnumeratorBufferKM.MoveNext())
                {
                    break;
                }

                int iValueKM = ByteEnumeratorBufferKM.Current;
                // Content keeps only the bits the mask leaves clear, and the kernel keeps only the
                // bits the mask sets. Example: content 0x3C, mask 0xF0, kernel 0xB0 give 0x0C and
                // 0xB0, which OR to 0xBC.
                byte byteRamBack = (byte)(byteBufferContent & (~iValueKM));
                int ibyteKernel = ByteEnumeratorBufferKC.Current;
                ibyteKernel = ibyteKernel & iValueKM;
                byte byteCurrent = (byte)(ibyteKernel | byteRamBack);

                ListOfBytes.Add(byteCurrent);
            }

            // The merged list replaces the opcode's code bytes as a whole.
            this.iDatOpcode.SetValue(iObjectOpcode, ListOfBytes);

            return true;
        }

        /// <summary>
        /// Writes only the address and leaves the matching valid flag as it is, unlike the memory
        /// setters. The same holds for the positive and negative variants below.
        /// </summary>
        bool SetOpcodeAddressNext(IFunctionProcessor iFunctionProcessor, IList<ValueType> Parameter, ValueType Value, Container Flags)
        {
            if (0 != Parameter.Count)
            {
                return false;
            }

            if (false == (bool)Value)
            {
                return true;
            }

            IObjectBase iObjectOpcode = OpcodeProvider();

            this.iDatAddressNext.SetValue(iObjectOpcode, (UInt64)Value);

            return true;
        }

        /// <summary>
        /// Same as SetOpcodeAddressNext, writing the positive-branch address.
        /// </summary>
        bool SetOpcodeAddressNextPositive(IFunctionProcessor iFunctionProcessor, IList<ValueType> Parameter, ValueType Value, Container Flags)
        {
            if (0 != Parameter.Count)
            {
                return false;
            }

            if (false == (bool)Value)
            {
                return true;
            }

            IObjectBase iObjectOpcode = OpcodeProvider();

            this.iDatAddressNextPositive.SetValue(iObjectOpcode, (UInt64)Value);

            return true;
        }

        /// <summary>
        /// Same as SetOpcodeAddressNext, writing the negative-branch address.
        /// </summary>
        bool SetOpcodeAddressNextNegative(IFunctionProcessor iFunctionProcessor, IList<ValueType> Parameter, ValueType Value, Container Flags)
        {
            if (0 != Parameter.Count)
            {
                return false;
            }

            if(false == (bool) Value)
            {
                return true;
            }

            IObjectBase iObjectOpcode = OpcodeProvider();

            this.iDatAddressNextNegative.SetValue(iObjectOpcode, (UInt64) Value);

            return true;
        }

        /// <summary>
        /// The bool cast of Value decides both whether a new address is stored and what the valid
        /// flag becomes. A false cast clears the flag and leaves the old address in place.
        /// </summary>
        bool SetOpcodeAddressMemRead(IFunctionProcessor iFunctionProcessor, IList<ValueType> Parameter, ValueType Value, Container Flags)
        {
            if (0 != Parameter.Count)
            {
                Value = ValueType.Invalid;

                return false;
            }

            IObjectBase iObjectOpcode = OpcodeProvider();
            if ((bool) Value)
            {
                // Bit 0x08000000 is set only when a valid address is replaced by a different one.
                // Example: stored 0x1000 marked valid and new 0x2000 sets the bit. A new value of
                // 0x1000, or a stored value that is not valid, leaves Flags unchanged.
                if(this.iDatAddressMemReadValid.GetValue(iObjectOpcode) && (this.iDatAddressMemRead.GetValue(iObjectOpcode) != (UInt64) Value))
                {
                    this.iDatFlags.SetValue(iObjectOpcode, this.iDatFlags.GetValue(iObjectOpcode) | 0x08000000u);
                }

                this.iDatAddressMemRead.SetValue(iObjectOpcode, (UInt64) Value);
            }
            // The flag is written on both paths, so it always ends up equal to the bool cast of
            // Value.
            this.iDatAddressMemReadValid.SetValue(iObjectOpcode, (bool) Value);

            return true;
        }

        /// <summary>
        /// Same rules as SetOpcodeAddressMemRead, for the write address. The Flags bit it sets is
        /// shared with the other memory setters, so the bit alone cannot tell which field changed.
        /// </summary>
        bool SetOpcodeAddressMemWrite(IFunctionProcessor iFunctionProcessor, IList<ValueType> Parameter, ValueType Value, Container Flags)
        {
            if (0 != Parameter.Count)
            {
                Value = ValueType.Invalid;

                return false;
            }

            IObjectBase iObjectOpcode = OpcodeProvider();
            if ((bool) Value)
            {
                if (this.iDatAddressMemWriteValid.GetValue(iObjectOpcode) && (this.iDatAddressMemWrite.GetValue(iObjectOpcode) != (UInt64) Value))
                {
                    this.iDatFlags.SetValue(iObjectOpcode, this.iDatFlags.GetValue(iObjectOpcode) | 0x08000000u);
                }

                this.iDatAddressMemWrite.SetValue(iObjectOpcode, (UInt64) Value);
            }
            this.iDatAddressMemWriteValid.SetValue(iObjectOpcode, (bool) Value);

            return true;
        }

        /// <summary>
        /// Same rules as SetOpcodeAddressMemRead, for the read size, including the shared
        /// 0x08000000 bit on a changed valid value.
        /// </summary>
        bool SetOpcodeSizeMemRead(IFunctionProcessor iFunctionProcessor, IList<ValueType> Parameter, ValueType Value, Container Flags)
        {
            if (0 != Parameter.Count)
            {
                Value = ValueType.Invalid;

                return false;
            }

            IObjectBase iObjectOpcode = OpcodeProvider();
            if ((bool) Value)
            {
                if (this.iDatSizeMemReadValid.GetValue(iObjectOpcode) && (this.iDatSizeMemRead.GetValue(iObjectOpcode) != (UInt64) Value))
                {
                    this.iDatFlags.SetValue(iObjectOpcode, this.iDatFlags.GetValue(iObjectOpcode) | 0x08000000u);
                }

                this.iDatSizeMemRead.SetValue(iObjectOpcode, (UInt64) Value);
            }
            this.iDatSizeMemReadValid.SetValue(iObjectOpcode, (bool) Value);

            return true;
        }

        /// <summary>
        /// Same rules as SetOpcodeAddressMemRead, for the write size. A false cast clears the size
        /// valid flag and keeps the old size.
        /// </summary>
        bool SetOpcodeSizeMemWrite(IFunctionProcessor iFunctionProcessor, IList<ValueType> Parameter, ValueType Value, Container Flags)
        {
            if (0 != Parameter.Count)
            {
                Value = ValueType.Invalid;

                return false;
            }

            IObjectBase iObjectOpcode = OpcodeProvider();
            if ((bool) Value)
            {
                if (this.iDatSizeMemWriteValid.GetValue(iObjectOpcode) && (this.iDatSizeMemWrite.GetValue(iObjectOpcode) != (UInt64) Value))
                {
                    this.iDatFlags.SetValue(iObjectOpcode, this.iDatFlags.GetValue(iObjectOpcode) | 0x08000000u);
                }

                this.iDatSizeMemWrite.SetValue(iObjectOpcode, (UInt64) Value);
            }
            this.iDatSizeMemWriteValid.SetValue(iObjectOpcode, (bool) Value);

            return true;
        }
    }
}

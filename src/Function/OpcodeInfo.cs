/*
 * Identifies opcodes in a byte sequence and keeps the results for reuse. The static lookup tries
 * each opcode-info object in turn. It reads the expected code from that object and the size and
 * mask from its first related format object, then returns the first one whose masked bits match at
 * the offset. OpcodeCache keeps a byte-keyed tree from exact opcode bytes to their info object:
 * StoreOpcode fills it and GetOpcode walks it. OpcodeInfoCache keeps a tree of mask/value pairs
 * per byte position, so one stored entry can match many concrete byte sequences.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

using TorneTec.Hbc.Data;

//======================================Benutzte Funktionen anderer Module======================

using torneTec.EIF.Tools.Dataaspect;
//=============================================================================================
namespace torneTec.EIF.Datamanager.Opcode.Function
  {
  public class OpcodeInfo
    {
    /// <summary>
    /// Returns the first matching entry in enumeration order, so the order of iObjOpcodeInfoList
    /// decides when several entries match. Returns null and leaves Opcode null when none matches.
    /// </summary>
    public static IObjectBase GetOpcodeInfo(     IEnumerable<IObjectBase>iObjOpcodeInfoList
                                               , IDataAccessor<IList<byte>> iDatCode
                                               , IDataAccessor<byte>       iDatSize
                                               , IDataAccessor<IList<byte>> iDatMask
                                               , IRelationAccessor         iRelOpcodeFormat
                                               , IList<byte>               Content
                                               , int                       Offset
                                               , out IList<byte>           Opcode
                                               )
      {
      IObjectBase ObjBaseOpcodeFormat = null;
      Opcode = null;
      foreach (IObjectBase ObjBaseOpcodeInfo in iObjOpcodeInfoList)

        {
        // First() throws InvalidOperationException when an opcode-info object has no related
        // format object, and nothing here catches it.
        ObjBaseOpcodeFormat = iRelOpcodeFormat.Children(ObjBaseOpcodeInfo).First();
        byte Size = iDatSize.GetValue(ObjBaseOpcodeFormat);
        // Size and mask come from the format object while the expected code comes from the info
        // object, so all infos sharing one format object are compared with the same width and
        // mask.
        if (  BitHandler.CompareResult.Equal 
            == BitHandler.CompareBitsBeU(Content, iDatCode.GetValue(ObjBaseOpcodeInfo), iDatMask.GetValue(ObjBaseOpcodeFormat), Size, (uint)Offset, 0)
           )

          {
          // The result is read from Content with the same offset and size, but the mask is not
          // applied, so bits outside the mask appear as they are in Content.
          Opcode = BitHandler.GetBits(Content, (uint)Offset, 0, Size).ToList();
          return ObjBaseOpcodeInfo;
          }
        }
      return null;
      }





    /// <summary>
    /// Cache-Datenbank der Opcodes
    /// </summary>
    public class OpcodeCache
      {
      /// <summary>
      /// Root of the tree, created without an info object, so every lookup consumes at least one
      /// byte.
      /// </summary>
      OpcodeCacheElement OpcodeCacheDB =  new OpcodeCacheElement();


      /// <summary>
      /// Opcodeinfo aus dem Cache suchen
      /// </summary>
      /// <param name="Code">Gesamtcode, der den Opcode enthält</param>
      /// <param name="offset">Position im Code, wo der Opcode beginnt</param>
      /// <returns>Opcode-Informationen-Objekt, wenn im Cache vorhanden, sonst null</returns>
      public IObjectBase GetOpcode(IList<byte> Code, int offset)
        {
        // Any exception from the walk, such as reading past the end of Code before a node with
        // info is reached, becomes a cache miss.
        try
          {
          return GetOpcode(Code, offset, OpcodeCacheDB);
          }
        catch
          {
          return null;
          }
        }

      /// <summary>
      /// Rekursive Opcodesuche im Cache-Baum
      /// </summary>
      /// <param name="Code">Gesamtcode</param>
      /// <param name="offset">Position, wo der Opcode beginnt</param>
      /// <param name="OpcodeCacheElementCurrent">Aktuelles Element im Opcode-Cache-Baum</param>
      /// <returns>Opcode-Informationen gefunden, null wenn nicht</returns>
      private IObjectBase GetOpcode(IList<byte> Code, int offset, OpcodeCacheElement OpcodeCacheElementCurrent)
        {
        // Follows one child per code byte and stops at the first node carrying an info object, so
        // a stored sequence that is a prefix of a longer one hides it. Example: after storing 0x10
        // 0x20, the walk goes root, 0x10 (no info), 0x20 (info) and returns that info.
        while (OpcodeCacheElementCurrent.iObjectOpcodeCode == null)
          {
          if (OpcodeCacheElementCurrent.Child.ContainsKey(Code[offset]))
            {
            OpcodeCacheElementCurrent = OpcodeCacheElementCurrent.Child[Code[offset]];
            offset++;
            continue;
            }
          else
            return null;
          }
        return OpcodeCacheElementCurrent.iObjectOpcodeCode;
        }





      /// <summary>
      /// Ergebnisse der Code-Auswertung im Cache speichern
      /// </summary>
      /// <param name="Code">Gesamtcode</param>
      /// <param name="offset">Position im Gesamtcode, wo der Opcode beginnt</param>
      /// <param name="length">sizeof(Opcode)</param>
      /// <param name="iObjectBaseOpcodeCode">Opcode-Information, die gespeichert werden soll</param>
      public void StoreOpcode(IList<byte> Code, int offset, int length, IObjectBase iObjectBaseOpcodeCode)
        {
        StoreOpcode(Code, offset, length, iObjectBaseOpcodeCode, OpcodeCacheDB);
        }



      /// <summary>
      /// Ergebnisse der Code-Auswertung rekursiv in den Cache-Baum speichern
      /// </summary>
      /// <param name="Code">Gesamtcode</param>
      /// <param name="offset">aktuelle Position im Code</param>
      /// <param name="length">noch nicht gespeicherte Opcodebytes</param>
      /// <param name="iObjectBaseOpcodeCode">Informationsobjekt, das gespeichert werden soll</param>
      /// <param name="OpcodeCacheElementCurrent">aktuelle Stelle im Cache-Baum</param>
      private void StoreOpcode(IList<byte> Code, int offset, int length, IObjectBase iObjectBaseOpcodeCode, OpcodeCacheElement OpcodeCacheElementCurrent)
        {
        // Each pass consumes one byte and creates missing intermediate nodes without info; the
        // last byte is handled after the loop. A length of 1 or less skips the loop and adds the
        // leaf under the current node.
        while (length > 1)
          {
          if (!OpcodeCacheElementCurrent.Child.ContainsKey(Code[offset]))
            {
            OpcodeCacheElement OpcodeCacheElementNew = new OpcodeCacheElement();
            OpcodeCacheElementCurrent.Child.Add(Code[offset], OpcodeCacheElementNew);
            OpcodeCacheElementCurrent = OpcodeCacheElementNew;
            }
          else
            OpcodeCacheElementCurrent = OpcodeCacheElementCurrent.Child[Code[offset]];

          length--;
          offset++;
          }
        // Dictionary.Add throws ArgumentException when this byte already has a child here, so
        // storing the same sequence twice fails instead of overwriting.
        OpcodeCacheElementCurrent.Child.Add(Code[offset], new OpcodeCacheElement(iObjectBaseOpcodeCode));
        }



      /// <summary>
      /// Tree node whose children are keyed by the next code byte. Only nodes made for the last
      /// byte of a stored sequence get an info object.
      /// </summary>
      private class OpcodeCacheElement
        {
        public IObjectBase iObjectOpcodeCode;
        public Dictionary<byte, OpcodeCacheElement> Child = new Dictionary<byte,OpcodeCacheElement>();

        public OpcodeCacheElement()
          {
          }
        public OpcodeCacheElement(IObjectBase iObjectOpcodeCode)
          {
          this.iObjectOpcodeCode = iObjectOpcodeCode;
          }
        }
      }




    /// <summary>
    /// Storage and lookup compare differently. StoreOpcodeInfo matches siblings by exact Mask and
    /// Value, while GetOpcodeInfo accepts a sibling when the code byte ANDed with its Mask equals
    /// its Value.
    /// </summary>
    public class OpcodeInfoCache
      {
      private class OpcodeInfoCacheElement
        {
        public byte Value;
        public byte Mask;
        public IObjectBase iObjectOpcodeInfo;
        public List<OpcodeInfoCacheElement> Slaves = new List<OpcodeInfoCacheElement>();
        }

      /// <summary>
      /// Siblings for the first opcode byte, searched in the order they were stored.
      /// </summary>
      private List<OpcodeInfoCacheElement> OpcodeInfoCacheElements = new List<OpcodeInfoCacheElement>();

      public IObjectBase GetOpcodeInfo(IList<byte> Code, int offset, out IList<byte> opcode)
        {
        return GetOpcodeInfo(Code, offset, offset, out opcode, OpcodeInfoCacheElements);
        }


      /// <summary>
      /// offset stays at the opcode start for building the result, while offsetNew advances one
      /// byte per tree level. Example: after storing code {0x40, 0x05} with mask {0xF0, 0xFF},
      /// looking up {0x4C, 0x05} at 0 matches 0x4C &amp; 0xF0 = 0x40, then 0x05, and returns opcode
      /// {0x4C, 0x05}.
      /// </summary>
      private static IObjectBase GetOpcodeInfo(IList<byte> Code, int offset, int offsetNew, out IList<byte> opcode, IList<OpcodeInfoCacheElement> CacheElements)
        {
        foreach (OpcodeInfoCacheElement OpcodeInfoCacheElement in CacheElements)
          {
          // The bounds check turns running out of code into a plain mismatch, so a stored shorter
          // entry can still match.
          if (   offsetNew < Code.Count
              && (  Code[offsetNew]
               & OpcodeInfoCacheElement.Mask
               )
              == OpcodeInfoCacheElement.Value
             )
            {
            // Slaves are tried before this element's own info, so the longest matching pattern
            // wins. If the deeper search fails, this shorter match is used.
            if (OpcodeInfoCacheElement.Slaves.Count > 0)
              {
              IObjectBase iObject = GetOpcodeInfo(Code, offset, offsetNew + 1, out opcode, OpcodeInfoCacheElement.Slaves);

              if (iObject != null)
                return iObject;
              }

            if (OpcodeInfoCacheElement.iObjectOpcodeInfo != null)
              {
              opcode = new List<byte>(offsetNew - offset);

              // Copies Code from offset through offsetNew inclusive, one byte per matched level.
              // The constructor argument is only an initial capacity.
              for (int i = offset; i < offsetNew + 1; i++)
                opcode.Add(Code[i]);

              return OpcodeInfoCacheElement.iObjectOpcodeInfo;
              }
            } // if

          } // foreach

        // No sibling at this level led to an info object, so the caller falls back to its own info
        // or its next sibling.
        opcode = null;
        return null;
        }


      public void StoreOpcodeInfo(IList<byte> Code, IList<byte> Mask, IObjectBase iObjectBaseOpcodeInfo)
        {
        StoreOpcodeInfo(Code, Mask, 0, iObjectBaseOpcodeInfo, OpcodeInfoCacheElements);
        }



      private static void StoreOpcodeInfo(IList<byte> Code, IList<byte> Mask, int offset, IObjectBase iObjectBaseOpcodeInfo, List<OpcodeInfoCacheElement> OpcodeInfoCacheElements)
        {
        // Empty Code or Mask throws at once. A Mask shorter than Code throws only when the
        // recursion reaches its end, after elements for the earlier bytes have been added.
        if (offset >= Mask.Count || offset >= Code.Count)
          throw new NotSupportedException();

        // gelten Maske und Code als gespeichert?


        foreach (OpcodeInfoCacheElement OpcodeInfoCacheElement in OpcodeInfoCacheElements)
          {
          // Both Mask and Value must be equal, so entries for the same byte with different masks
          // stay separate siblings.
          if (  Mask[offset] == OpcodeInfoCacheElement.Mask
             && Code[offset] == OpcodeInfoCacheElement.Value
             )
            {
            // On the last byte, an existing element's info is replaced, so storing the same
            // pattern twice keeps the later info object.
            if (offset < Code.Count - 1)
              StoreOpcodeInfo(Code, Mask, offset + 1, iObjectBaseOpcodeInfo, OpcodeInfoCacheElement.Slaves);
            else
              OpcodeInfoCacheElement.iObjectOpcodeInfo = iObjectBaseOpcodeInfo;
            return;
            }
          }

        // Elements created for bytes before the last get no info and only route the lookup to
        // their slaves.
        OpcodeInfoCacheElement OpcodeInfoCacheElementNew = new OpcodeInfoCacheElement();

        OpcodeInfoCacheElementNew.Mask  = Mask[offset];
        OpcodeInfoCacheElementNew.Value = Code[offset];
        OpcodeInfoCacheElements.Add(OpcodeInfoCacheElementNew);

        // gespeichert werden können immer nur die bekannten bytes des Opcode
        // wenn der Opcode [Code] schon gespeichert ist, dann kommt man nie hier an
        // wenn man nur den Anfang des Opcode kennt, dann wird der letze OpcodeInfoCacheElement null
        // die Suche im Cache endet im vorletzten Element
        if (offset < Code.Count - 1)
          {
          StoreOpcodeInfo(Code, Mask, offset + 1, iObjectBaseOpcodeInfo, OpcodeInfoCacheElementNew.Slaves);
          }
        else
          {
          OpcodeInfoCacheElementNew.iObjectOpcodeInfo = iObjectBaseOpcodeInfo;
          }
        }

      }
    }
  }

/*
 * Wraps one item found in an HL7 schema search (a segment, field, data type, data type member,
 * code table or code value) with a type label and a one-line display string. Each constructor
 * stores the item as an untyped object, so consumers read ResultType to know what to cast Result
 * to.
 */
using HL7Spy.Profile;
using System;
using Alrora.Core;

namespace Alrora.Device
{
    public class SchemaSearchResult
    {
        public SchemaSearchResult(Segment segment)
        {
            Result = segment;
            ResultType = "Segment";
            ResultDisplay = string.Format("{0}: {1}", segment.Name,
                segment.Description.Truncate(50, true));
        }

        /// <summary>
        /// Fields are shown by owning segment and sequence, so segment PID with sequence 5 gives
        /// "PID-5: " followed by the shortened description.
        /// </summary>
        public SchemaSearchResult(Field field)
        {
            Result = field;
            ResultType = "Field";
            ResultDisplay = string.Format("{0}-{1}: {2}",
                field.Segment.Name,
                field.Sequence,
                field.Description.Truncate(50, true));
        }

        public SchemaSearchResult(DataType dataType)
        {
            Result = dataType;
            ResultType = "Data Type";
            ResultDisplay = string.Format("{0}: {1}", dataType.Name, dataType.Description.Truncate(50, true));
        }

        /// <summary>
        /// Members follow the field pattern, but are keyed by their data type's name instead of a
        /// segment name.
        /// </summary>
        public SchemaSearchResult(DataTypeMember dataMember)
        {
            Result = dataMember;
            ResultType = "Data Member";
            ResultDisplay = string.Format("{0}-{1}: {2}",
                dataMember.DataType.Name,
                dataMember.Sequence,
                dataMember.Description.Truncate(50, true));
        }

        public SchemaSearchResult(CodeTable codeTable)
        {
            Result = codeTable;
            ResultType = "Code Table";
            ResultDisplay = string.Format("{0}: {1}", codeTable.Name, codeTable.Description.Truncate(50, true));
        }

        public SchemaSearchResult(CodeValue codeValue)
        {
            Result = codeValue;
            ResultType = "Code Value";
            ResultDisplay = string.Format("{0}: {1}",
                codeValue.Code,
                codeValue.Description.Truncate(50, true));
        }

        /// <summary>
        /// Set only by the constructors, to one of six fixed labels.
        /// </summary>
        public string ResultType { get; private set; }
        public string ResultDisplay { get; private set; }
        
        public object Result { get; private set; }

    }
}

/*
 * Builds an HL7 acknowledgement for an incoming message, either as raw text or as an HL7Message
 * object. Both versions read the incoming MSH and swap sender and receiver so the reply is
 * addressed back. They stamp the current time in the same precision as the incoming MSH-7, using
 * HL7DateTime.TryParse and its Format. MSH-9 and MSH-10 come from the arguments, MSH-11 is a fixed
 * "P" and the version is copied. An MSA segment then carries the acknowledgement code, the
 * incoming control ID and the escaped text.
 */
using System;
using System.Linq;
using System.Text;

namespace Alrora.Core.HL7
{
    public static class HL7Helper
    {
        public static string BuildAckFromMessage(string message, string msh9Code, string controlId, string msa1Code, string ackMessage)
        {
            var parser = new HL7Parser();

            parser.SetMessageData(message, 1);

            // A message that yields no segments cannot be acknowledged, so an exception is thrown
            // instead of returning an empty ACK.
            if (parser.Segments.Count == 0)
                throw new Exception("Invalid HL7 Message");

            string sendingApplication = String.Empty,
                sendingFacility = String.Empty,
                receivingApplication = String.Empty,
                receivingFacility = String.Empty,
                dateTime = String.Empty,
                messageControlId = String.Empty,
                processingId = String.Empty,
                version = String.Empty;

            // Each entry carries its segment, field, component and subcomponent position; the loop
            // ends at the first entry outside MSH or past MSH-12, so only a leading MSH up to
            // field 12 is collected.
            foreach (var param in parser)
            {
                if (param.Segment != "MSH" || param.Field > 12)
                    break;

                switch (param.Field)
                {
                    case 3:
                        // Only the first subcomponent of each component is kept, and components
                        // are joined with the component separator, so "App^Host" stays "App^Host".
                        if (param.Subcomponent == 1)
                        {
                            if (sendingApplication.Length > 0)
                                sendingApplication += parser.EncodingCharacters.Component;
                            sendingApplication += param.Value;
                        }
                        break;
                    case 4:
                        if (param.Subcomponent == 1)
                        {
                            if (sendingFacility.Length > 0)
                                sendingFacility += parser.EncodingCharacters.Component;
                            sendingFacility += param.Value;
                        }
                        break;
                    case 5:
                        if (param.Subcomponent == 1)
                        {
                            if (receivingApplication.Length > 0)
                                receivingApplication += parser.EncodingCharacters.Component;
                            receivingApplication += param.Value;
                        }
                        break;
                    case 6:
                        if (param.Subcomponent == 1)
                        {
                            if (receivingFacility.Length > 0)
                                receivingFacility += parser.EncodingCharacters.Component;
                            receivingFacility += param.Value;
                        }
                        break;
                    case 7:
                        // Only the first component of MSH-7 serves as the timestamp whose format
                        // is copied.
                        if (param.Component == 1)
                            dateTime = param.Value;
                        break;
                    case 10:
                        // The text ACK echoes just the first component of the incoming control ID
                        // in MSA-2.
                        if (param.Component == 1 && param.Subcomponent == 1)
                            messageControlId = param.Value;
                        break;
                    case 11:
                        if (param.Subcomponent == 1)
                        {
                            if (processingId.Length > 0)
                                processingId += parser.EncodingCharacters.Subcomponent;
                            processingId += param.Value;
                        }
                        break;
                    case 12:
                        if (param.Subcomponent == 1)
                        {
                            if (version.Length > 0)
                                version += parser.EncodingCharacters.Component;
                            version += param.Value;
                        }
                        break;
                }
            }

            HL7DateTime hl7DateTime;
            string datetimeFormat = null;
            // The derived format is kept so the ACK time has the same precision: a 12-character
            // MSH-7 gives an ACK time to the minute; if it does not parse, the yyyyMMddHHmmss
            // default from HL7DateTime.Now stays.
            if (HL7DateTime.TryParse(dateTime, out hl7DateTime))
                datetimeFormat = hl7DateTime.Format;

            // build ACK
            hl7DateTime = HL7DateTime.Now;
            if (datetimeFormat != null)
                hl7DateTime.Format = datetimeFormat;

            StringBuilder sb = new StringBuilder(10 * 1024);

            // MSH-1 is the field separator itself and MSH-2 the four encoding characters, so the
            // header writes them directly, with no separator between them.
            sb.Append("MSH");
            sb.Append(parser.EncodingCharacters.Field);
            sb.Append(parser.EncodingCharacters.Component);
            sb.Append(parser.EncodingCharacters.Repeat);
            sb.Append(parser.EncodingCharacters.Escape);
            sb.Append(parser.EncodingCharacters.Subcomponent);
            sb.Append(parser.EncodingCharacters.Field);

            // Receiver and sender are swapped so the ACK is addressed back to the system that sent
            // the message.
            sb.Append(receivingApplication);
            sb.Append(parser.EncodingCharacters.Field);
            sb.Append(receivingFacility);
            sb.Append(parser.EncodingCharacters.Field);
            sb.Append(sendingApplication);
            sb.Append(parser.EncodingCharacters.Field);
            sb.Append(sendingFacility);
            sb.Append(parser.EncodingCharacters.Field);
            sb.Append(hl7DateTime.ToDTM());
            sb.Append(parser.EncodingCharacters.Field);

            // security
            sb.Append(parser.EncodingCharacters.Field);

            sb.Append(msh9Code);
            sb.Append(parser.EncodingCharacters.Field);
            sb.Append(controlId);
            sb.Append(parser.EncodingCharacters.Field);
            // MSH-11 processing ID is always P, whatever the incoming MSH-11 held.
            sb.Append('P');
            sb.Append(parser.EncodingCharacters.Field);
            sb.Append(version);
            sb.Append(parser.EncodingCharacters.Field); // accept ack type
            // The trailing separator above leaves MSH-13 empty; '\r' ends the MSH segment.
            sb.Append('\r');
            sb.Append("MSA");
            sb.Append(parser.EncodingCharacters.Field);
            sb.Append(msa1Code);
            sb.Append(parser.EncodingCharacters.Field);
            // MSA-2 echoes the incoming MSH-10 so the sender can match this ACK to its message.
            sb.Append(messageControlId);
            sb.Append(parser.EncodingCharacters.Field);
            // The free text is escaped so separator characters in it cannot split the MSA fields.
            sb.Append(parser.EncodingCharacters.EscapeValue(ackMessage));
            sb.Append(parser.EncodingCharacters.Field);
            // Two closing separators leave empty fields after MSA-3, and no segment terminator
            // follows MSA.
            sb.Append(parser.EncodingCharacters.Field);

            return sb.ToString();
        }

        /// <summary>
        /// Object form of the same ACK: it copies whole MSH-3 to MSH-6 values, so unlike the text
        /// version every subcomponent is kept.
        /// </summary>
        public static HL7Message BuildAckFromMessage(HL7Message message, string msh9Code, string controlId, string msa1Code, string ackMessage)
        {
            var nakMessage = new HL7Message();
            // The incoming encoding characters are reused so the copied MSH-3 to MSH-6 values and
            // the escaped text use the same separators as the source.
            nakMessage.EncodingCharacters = message.EncodingCharacters;

            var segments = nakMessage;
            var msh = message.MSH;

            var nakMessageMSH = nakMessage.MSH;
            // Same swap as the text version: the incoming receiver becomes the sender and vice
            // versa.
            nakMessageMSH[3] = msh[5];
            nakMessageMSH[4] = msh[6];
            nakMessageMSH[5] = msh[3];
            nakMessageMSH[6] = msh[4];

            HL7DateTime hl7DateTime;
            string datetimeFormat = null;
            if (HL7DateTime.TryParse(msh[7], out hl7DateTime))
                datetimeFormat = hl7DateTime.Format;

            // build ACK
            hl7DateTime = HL7DateTime.Now;
            if (datetimeFormat != null)
                hl7DateTime.Format = datetimeFormat;

            // The time is written in the incoming MSH-7 precision when that parsed, otherwise as
            // yyyyMMddHHmmss.
            nakMessageMSH[7] = hl7DateTime.ToDTM();
            nakMessageMSH[9] = msh9Code;
            nakMessageMSH[10] = controlId;
            nakMessageMSH[11] = "P";
            // MSH-12 version is copied whole, and MSH-13 is set empty.
            nakMessageMSH[12] = msh[12];
            nakMessageMSH[13] = "";

            var msa = segments.Segments.Append(new MSA());
            msa[1] = msa1Code;
            // MSA-2 takes the whole incoming MSH-10, unlike the text version, which keeps only its
            // first component.
            msa[2] = msh[10];
            msa[3] = message.EncodingCharacters.EscapeValue(ackMessage);
            msa[4] = "";

            return nakMessage;
        }
    }
}

using System.Linq;
using Alrora.Core.HL7;
using Xunit;

namespace Alrora.Core.Tests
{
    public class TypedSegmentTests
    {
        private const string Adt =
            "MSH|^~\\&|SendApp|SendFac|RecvApp|RecvFac|20240102030405||ADT^A01|MSG0001|P|2.5\r" +
            "EVN|A01|20240102030405\r" +
            "PID|1|77|12345^^^Hosp^MR~A99^^^Other^PI||Doe^John^Q||19800101|M\r" +
            "PV1|1|I\r";

        [Fact]
        public void Typed_PID_reads_the_message_and_writes_into_its_text()
        {
            var message = HL7Message.Create(Adt);
            PID pid = message.PID;

            Assert.Equal("1", pid.SetID_PID_01.Value);
            Assert.Equal("77", pid.PatientID_02.IDNumber_01.Value);
            Assert.Equal(2, pid.PatientIdentifierList_03.Count);
            Assert.Equal(new[] { "12345", "A99" }, pid.PatientIdentifierList_03.Select(cx => cx.IDNumber_01.Value).ToArray());
            Assert.Equal("Hosp", pid.PatientIdentifierList_03.First.AssigningAuthority_04.NamespaceID_01.Value);
            Assert.Equal("PI", pid.PatientIdentifierList_03[2].IdentifierTypeCode_05.Value);
            Assert.Equal("Doe", pid.PatientName_05.First.FamilyName_01.Surname_01.Value);
            Assert.Equal("John", pid.PatientName_05.First.GivenName_02.Value);
            Assert.Equal("Doe^John^Q", pid.PatientName_05.First.ToString());
            Assert.Equal("MSG0001", message.MSH.MessageControlID_10.Value);

            pid.PatientName_05.First.GivenName_02.Value = "Jane";
            pid.AdministrativeSex_08.Value = "F";

            Assert.Equal("Jane", message["PID-5.2"]);
            Assert.Equal(Adt.Replace("Doe^John^Q||19800101|M", "Doe^Jane^Q||19800101|F"), message.ToString());
        }

        [Fact]
        public void Reading_an_absent_field_through_a_typed_segment_adds_nothing()
        {
            var message = HL7Message.Create(Adt);
            PID pid = message.PID;

            Assert.Equal("", pid.MotherSMaidenName_06.First.GivenName_02.Value);
            Assert.Equal("", pid.PatientName_05.First.Suffix_04.Value);
            Assert.Equal(0, pid.PatientAlias_09.Count);
            pid.AdministrativeSex_08.Value = "F";

            Assert.Equal(Adt.Replace("19800101|M", "19800101|F"), message.ToString());
        }

        [Fact]
        public void A_typed_segment_made_on_its_own_is_appended_with_its_values()
        {
            var message = HL7Message.Create(Adt);

            NTE nte = message.Segments.Append(new NTE());
            nte.SetID_NTE_01.Value = "1";
            nte.Comment_03.Add().Value = "first";
            nte.Comment_03.Add().Value = "second";

            Assert.Equal(2, nte.Comment_03.Count);
            Assert.EndsWith("PV1|1|I\rNTE|1||first~second\r", message.ToString());
        }
    }
}

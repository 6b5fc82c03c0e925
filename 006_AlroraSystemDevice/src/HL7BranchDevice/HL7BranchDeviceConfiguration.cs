using System;
using System.Linq;
using System.Runtime.Serialization;
using System.Text.RegularExpressions;
using Alrora.Core;
using Alrora.Share.Expression;

namespace Alrora.SystemDevice.HL7BranchDevice
{
    /// <summary>
    /// Configuration of the HL7 Branch device: the ordered branches, the in-tables their conditions may
    /// name, and where a message goes when no branch matches.
    /// A condition names an in-table as InTable('table name'); before parsing, that reference is replaced by
    /// the table's InExpression (e.g. MSH-3 IN ('LAB','RAD')).
    /// </summary>
    [DataContract]
    public class HL7BranchDeviceConfiguration : NotifyBase
    {
        /// <summary>No branch matched: the message is marked as an error.</summary>
        public static readonly Guid ERRORQUEUE = new Guid("{6A1E3C52-2F5B-4C1D-9E2A-0B7D4E8F1A01}");

        /// <summary>No branch matched: the message is filtered.</summary>
        public static readonly Guid FILTERQUEUE = new Guid("{6A1E3C52-2F5B-4C1D-9E2A-0B7D4E8F1A02}");

        /// <summary>The message goes on to the next device of this channel.</summary>
        public static readonly Guid PASSTHROUGHOPTION = new Guid("{6A1E3C52-2F5B-4C1D-9E2A-0B7D4E8F1A03}");

        private static readonly Regex InTableReference = new Regex(@"InTable\(\s*'((?:[^'\\]|\\.)*)'\s*\)", RegexOptions.IgnoreCase | RegexOptions.Compiled);

        private Tracker<HL7Branch> _hl7Branches;
        private Tracker<HL7ConditionTable> _inTables;
        private Guid _noMatchDestination = ERRORQUEUE;

        [DataMember]
        public Tracker<HL7Branch> HL7Branches
        {
            get
            {
                if (_hl7Branches == null)
                {
                    _hl7Branches = new Tracker<HL7Branch>();
                    _hl7Branches.CollectionChanged += (s, e) =>
                    {
                        if (e.NewItems != null)
                            foreach (HL7Branch branch in e.NewItems)
                                HookBranch(branch);
                        RaisePropertyChanged(nameof(HL7Branches));
                    };
                    _hl7Branches.MemberPropertyChanged += (s, e) => RaisePropertyChanged(e.PropertyName, true);
                }
                return _hl7Branches;
            }
        }

        [DataMember]
        public Tracker<HL7ConditionTable> InTables
        {
            get
            {
                if (_inTables == null)
                {
                    _inTables = new Tracker<HL7ConditionTable>();
                    _inTables.CollectionChanged += (s, e) => { ReparseBranches(); RaisePropertyChanged(nameof(InTables)); };
                    _inTables.MemberPropertyChanged += (s, e) => { ReparseBranches(); RaisePropertyChanged(nameof(InTables)); };
                }
                return _inTables;
            }
        }

        [DataMember]
        public Guid NoMatchDestination
        {
            get { return _noMatchDestination; }
            set
            {
                if (_noMatchDestination != value)
                {
                    _noMatchDestination = value;
                    RaisePropertyChanged(nameof(NoMatchDestination));
                }
            }
        }

        /// <summary>
        /// Replaces each InTable('name') in the expression by that table's InExpression; a name that
        /// is no table is left as written (the expression then fails to parse).
        /// </summary>
        public string ReplaceInTable(string expression)
        {
            if (string.IsNullOrEmpty(expression))
                return expression;

            return InTableReference.Replace(expression, match =>
            {
                var name = match.Groups[1].Value.Replace("\\'", "'").Replace("\\\\", "\\");
                var table = InTables.FirstOrDefault(t => string.Equals(t.Name, name, StringComparison.OrdinalIgnoreCase));
                return table == null ? match.Value : "(" + table.InExpression + ")";
            });
        }

        private void HookBranch(HL7Branch branch)
        {
            branch.ConditionExpression.OnParsingExpression -= ExpandInTables;
            branch.ConditionExpression.OnParsingExpression += ExpandInTables;
            branch.ConditionExpression.ParseExpression();
        }

        private void ReparseBranches()
        {
            if (_hl7Branches != null)
                foreach (var branch in _hl7Branches)
                    branch.ConditionExpression.ParseExpression();
        }

        private void ExpandInTables(object sender, ParsingExpressionEventArgs e)
        {
            e.Expression = ReplaceInTable(e.Expression);
        }
    }
}

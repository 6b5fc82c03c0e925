using System;

namespace Alrora.Core.HL7
{
	/// <summary>
	/// GOL - Describes the goal being tracked
	/// </summary>
	public class GOL : BaseSegment
	{
		/// <summary>
		/// GOL.1 - Action Code
		/// </summary>
		private ID actionCode;
		/// <summary>
		/// GOL.2 - Action Date/Time
		/// </summary>
		private DTM actionDateTime;
		/// <summary>
		/// GOL.3 - Goal ID
		/// </summary>
		private CWE goalID;
		/// <summary>
		/// GOL.4 - Goal Instance ID
		/// </summary>
		private EI goalInstanceID;
		/// <summary>
		/// GOL.5 - Episode of Care ID
		/// </summary>
		private EI episodeOfCareID;
		/// <summary>
		/// GOL.6 - Goal List Priority
		/// </summary>
		private NM goalListPriority;
		/// <summary>
		/// GOL.7 - Goal Established Date/Time
		/// </summary>
		private DTM goalEstablishedDateTime;
		/// <summary>
		/// GOL.8 - Expected Goal Achieve Date/Time
		/// </summary>
		private DTM expectedGoalAchieveDateTime;
		/// <summary>
		/// GOL.9 - Goal Classification
		/// </summary>
		private CWE goalClassification;
		/// <summary>
		/// GOL.10 - Goal Management Discipline
		/// </summary>
		private CWE goalManagementDiscipline;
		/// <summary>
		/// GOL.11 - Current Goal Review Status
		/// </summary>
		private CWE currentGoalReviewStatus;
		/// <summary>
		/// GOL.12 - Current Goal Review Date/Time
		/// </summary>
		private DTM currentGoalReviewDateTime;
		/// <summary>
		/// GOL.13 - Next Goal Review Date/Time
		/// </summary>
		private DTM nextGoalReviewDateTime;
		/// <summary>
		/// GOL.14 - Previous Goal Review Date/Time
		/// </summary>
		private DTM previousGoalReviewDateTime;
		/// <summary>
		/// GOL.15 - Goal Review Interval
		/// </summary>
		private TQ goalReviewInterval;
		/// <summary>
		/// GOL.16 - Goal Evaluation
		/// </summary>
		private CWE goalEvaluation;
		/// <summary>
		/// GOL.17 - Goal Evaluation Comment
		/// </summary>
		private FieldNodeList<ST> goalEvaluationComment;
		/// <summary>
		/// GOL.18 - Goal Life Cycle Status
		/// </summary>
		private CWE goalLifeCycleStatus;
		/// <summary>
		/// GOL.19 - Goal Life Cycle Status Date/Time
		/// </summary>
		private DTM goalLifeCycleStatusDateTime;
		/// <summary>
		/// GOL.20 - Goal Target Type
		/// </summary>
		private FieldNodeList<CWE> goalTargetType;
		/// <summary>
		/// GOL.21 - Goal Target Name
		/// </summary>
		private FieldNodeList<XPN> goalTargetName;
		/// <summary>
		/// GOL.22 - Mood Code
		/// </summary>
		private CNE moodCode;

		/// <summary>
		/// This constructor initializes the GOL segment object.
		/// </summary>
		public GOL()
			: base("GOL")
		{
		}

		/// <summary>
		/// This property supports the retrieval of the GOL.1 field
		/// </summary>
		public ID ActionCode_01
		{
			get 
			{
				// GOL.1 is an ID. The action it carries is read only as a field value, and nothing
				// in this class acts on it.
				return this.actionCode ?? (this.actionCode = new ID(1, this.Segment));
			}
		}

		/// <summary>
		/// This property supports the retrieval of the GOL.2 field
		/// </summary>
		public DTM ActionDateTime_02
		{
			get 
			{
				// GOL.2 is one of several DTM fields here, at 2, 7, 8, 12, 13, 14 and 19. Each one
				// differs only in the number passed, so the numbers must stay with the matching
				// property names.
				return this.actionDateTime ?? (this.actionDateTime = new DTM(2, this.Segment));
			}
		}

		/// <summary>
		/// This property supports the retrieval of the GOL.3 field
		/// </summary>
		public CWE GoalID_03
		{
			get 
			{
				return this.goalID ?? (this.goalID = new CWE(3, this.Segment));
			}
		}

		/// <summary>
		/// This property supports the retrieval of the GOL.4 field
		/// </summary>
		public EI GoalInstanceID_04
		{
			get 
			{
				// GOL.4 and GOL.5 are both EI. Keep 4 for the goal instance and 5 for the episode
				// of care.
				return this.goalInstanceID ?? (this.goalInstanceID = new EI(4, this.Segment));
			}
		}

		/// <summary>
		/// This property supports the retrieval of the GOL.5 field
		/// </summary>
		public EI EpisodeOfCareID_05
		{
			get 
			{
				return this.episodeOfCareID ?? (this.episodeOfCareID = new EI(5, this.Segment));
			}
		}

		/// <summary>
		/// This property supports the retrieval of the GOL.6 field
		/// </summary>
		public NM GoalListPriority_06
		{
			get 
			{
				// GOL.6 is an NM. No ordering of goals by this value is done in this class.
				return this.goalListPriority ?? (this.goalListPriority = new NM(6, this.Segment));
			}
		}

		/// <summary>
		/// This property supports the retrieval of the GOL.7 field
		/// </summary>
		public DTM GoalEstablishedDateTime_07
		{
			get 
			{
				return this.goalEstablishedDateTime ?? (this.goalEstablishedDateTime = new DTM(7, this.Segment));
			}
		}

		/// <summary>
		/// This property supports the retrieval of the GOL.8 field
		/// </summary>
		public DTM ExpectedGoalAchieveDateTime_08
		{
			get 
			{
				return this.expectedGoalAchieveDateTime ?? (this.expectedGoalAchieveDateTime = new DTM(8, this.Segment));
			}
		}

		/// <summary>
		/// This property supports the retrieval of the GOL.9 field
		/// </summary>
		public CWE GoalClassification_09
		{
			get 
			{
				return this.goalClassification ?? (this.goalClassification = new CWE(9, this.Segment));
			}
		}

		/// <summary>
		/// This property supports the retrieval of the GOL.10 field
		/// </summary>
		public CWE GoalManagementDiscipline_10
		{
			get 
			{
				return this.goalManagementDiscipline ?? (this.goalManagementDiscipline = new CWE(10, this.Segment));
			}
		}

		/// <summary>
		/// This property supports the retrieval of the GOL.11 field
		/// </summary>
		public CWE CurrentGoalReviewStatus_11
		{
			get 
			{
				return this.currentGoalReviewStatus ?? (this.currentGoalReviewStatus = new CWE(11, this.Segment));
			}
		}

		/// <summary>
		/// This property supports the retrieval of the GOL.12 field
		/// </summary>
		public DTM CurrentGoalReviewDateTime_12
		{
			get 
			{
				// Fields 12, 13 and 14 are the current, next and previous review times, all DTM.
				// An off-by-one change among them would shift the times without any compile error.
				return this.currentGoalReviewDateTime ?? (this.currentGoalReviewDateTime = new DTM(12, this.Segment));
			}
		}

		/// <summary>
		/// This property supports the retrieval of the GOL.13 field
		/// </summary>
		public DTM NextGoalReviewDateTime_13
		{
			get 
			{
				return this.nextGoalReviewDateTime ?? (this.nextGoalReviewDateTime = new DTM(13, this.Segment));
			}
		}

		/// <summary>
		/// This property supports the retrieval of the GOL.14 field
		/// </summary>
		public DTM PreviousGoalReviewDateTime_14
		{
			get 
			{
				return this.previousGoalReviewDateTime ?? (this.previousGoalReviewDateTime = new DTM(14, this.Segment));
			}
		}

		/// <summary>
		/// This property supports the retrieval of the GOL.15 field
		/// </summary>
		public TQ GoalReviewInterval_15
		{
			get 
			{
				// GOL.15 is held as a TQ, the only field of that type in this segment.
				return this.goalReviewInterval ?? (this.goalReviewInterval = new TQ(15, this.Segment));
			}
		}

		/// <summary>
		/// This property supports the retrieval of the GOL.16 field
		/// </summary>
		public CWE GoalEvaluation_16
		{
			get 
			{
				return this.goalEvaluation ?? (this.goalEvaluation = new CWE(16, this.Segment));
			}
		}

		/// <summary>
		/// This property supports the retrieval of the GOL.17 field
		/// </summary>
		public FieldNodeList<ST> GoalEvaluationComment_17
		{
			get 
			{
				// GOL.17 repeats, so it is a FieldNodeList of ST. The list constructor takes the
				// segment first and the field number second.
				return this.goalEvaluationComment ?? (this.goalEvaluationComment = new FieldNodeList<ST>(this.Segment, 17));
			}
		}

		/// <summary>
		/// This property supports the retrieval of the GOL.18 field
		/// </summary>
		public CWE GoalLifeCycleStatus_18
		{
			get 
			{
				return this.goalLifeCycleStatus ?? (this.goalLifeCycleStatus = new CWE(18, this.Segment));
			}
		}

		/// <summary>
		/// This property supports the retrieval of the GOL.19 field
		/// </summary>
		public DTM GoalLifeCycleStatusDateTime_19
		{
			get 
			{
				return this.goalLifeCycleStatusDateTime ?? (this.goalLifeCycleStatusDateTime = new DTM(19, this.Segment));
			}
		}

		/// <summary>
		/// This property supports the retrieval of the GOL.20 field
		/// </summary>
		public FieldNodeList<CWE> GoalTargetType_20
		{
			get 
			{
				// GOL.20 and GOL.21 are both lists, of CWE and XPN. Each is created on the first
				// read and reused after that.
				return this.goalTargetType ?? (this.goalTargetType = new FieldNodeList<CWE>(this.Segment, 20));
			}
		}

		/// <summary>
		/// This property supports the retrieval of the GOL.21 field
		/// </summary>
		public FieldNodeList<XPN> GoalTargetName_21
		{
			get 
			{
				return this.goalTargetName ?? (this.goalTargetName = new FieldNodeList<XPN>(this.Segment, 21));
			}
		}

		/// <summary>
		/// This property supports the retrieval of the GOL.22 field
		/// </summary>
		public CNE MoodCode_22
		{
			get 
			{
				// GOL.22 is a single CNE and the highest field mapped in this class.
				return this.moodCode ?? (this.moodCode = new CNE(22, this.Segment));
			}
		}
	}
}

/*
 * Plain data classes that hold one route result as nested objects: a Root carries a list of Route
 * objects, and each Route holds a Summary, Legs made of Points, Sections and a Guidance block of
 * Instructions and InstructionGroups. Every member is a get/set property over a private field,
 * with no validation and no initialization, so reference-typed properties and lists start as null
 * until something assigns them. The only logic is two derived driving-side flags on Instruction
 * and a ToString on Section.
 */
using System;
using System.Collections.Generic;


namespace LanraVia.Navi
{
	/// <summary>
	/// The outer class has no members of its own and only groups the nested types, so they are
	/// referred to as TomTomRoutingResult.Root, TomTomRoutingResult.Route and so on.
	/// </summary>
	public class TomTomRoutingResult
	{
		public class Root
		{
			private string _formatVersion;
			/// <summary>
			/// Left null until assigned, so code that walks routes must allow for a null list as
			/// well as an empty one.
			/// </summary>
			private List<Route> _routes;


			public string formatVersion
			{
				get { return this._formatVersion; }
				set { this._formatVersion = value; }
			}

			public System.Collections.Generic.List<Route> routes
			{
				get { return this._routes; }
				set { this._routes = value; }
			}
		}

		public class Guidance
		{
			/// <summary>
			/// Both lists start null, and nothing here ties the group indexes to this instruction
			/// list's length.
			/// </summary>
			private List<Instruction> _instructions;
			private List<InstructionGroup> _instructionGroups;


			public System.Collections.Generic.List<Instruction> instructions
			{
				get { return this._instructions; }
				set { this._instructions = value; }
			}
			public System.Collections.Generic.List<InstructionGroup> instructionGroups
			{
				get { return this._instructionGroups; }
				set { this._instructionGroups = value; }
			}
		}

		public class Instruction
		{
			private int _routeOffsetInMeters;
			private int _travelTimeInSeconds;
			private Point _point;
			/// <summary>
			/// A plain int that defaults to 0 when never set, so an unset index and a real index of
			/// 0 look the same.
			/// </summary>
			private int _pointIndex;
			private string _instructionType;
			private string _street;
			private string _countryCode;
			private bool _possibleCombineWithNext;
			private string _drivingSide;
			private string _maneuver;
			private string _message;
			private string _junctionType;
			/// <summary>
			/// Nullable, unlike the plain int fields, so a missing angle stays null instead of
			/// reading as 0.
			/// </summary>
			private int? _turnAngleInDecimalDegrees;
			private string _combinedMessage;
			/// <summary>
			/// Nullable for the same reason: null means no exit number was set, while 0 is a stored
			/// value.
			/// </summary>
			private int? _roundaboutExitNumber;
			/// <summary>
			/// Starts null; an instruction without road numbers may have a null list, not an empty
			/// one.
			/// </summary>
			private List<string> _roadNumbers;
			private string _signpostText;
			/// <summary>
			/// Held as a string, not an int, so any text value is kept as given.
			/// </summary>
			private string _exitNumber;


			public int routeOffsetInMeters
			{
				get { return this._routeOffsetInMeters; }
				set { this._routeOffsetInMeters = value; }
			}
			public int travelTimeInSeconds
			{
				get { return this._travelTimeInSeconds; }
				set { this._travelTimeInSeconds = value; }
			}
			public Point point
			{
				get { return this._point; }
				set { this._point = value; }
			}
			public int pointIndex
			{
				get { return this._pointIndex; }
				set { this._pointIndex = value; }
			}
			public string instructionType
			{
				get { return this._instructionType; }
				set { this._instructionType = value; }
			}
			public string street
			{
				get { return this._street; }
				set { this._street = value; }
			}
			public string countryCode
			{
				get { return this._countryCode; }
				set { this._countryCode = value; }
			}
			public bool possibleCombineWithNext
			{
				get { return this._possibleCombineWithNext; }
				set { this._possibleCombineWithNext = value; }
			}
			public string drivingSide
			{
				get { return this._drivingSide; }
				set { this._drivingSide = value; }
			}
			public bool RightSideDriving
			{
				// Exact, case-sensitive comparison: "RIGHT" gives true, but "right", null or any
				// other text gives false.
				get { return this.drivingSide == "RIGHT"; }
			}
			public bool LeftSideDriving
			{
				// Mirrors RightSideDriving, so both flags are false when drivingSide is null or
				// neither exact value, and they are never both true.
				get { return this.drivingSide == "LEFT"; }
			}

			public string maneuver
			{
				get { return this._maneuver; }
				set { this._maneuver = value; }
			}
			public string message
			{
				get { return this._message; }
				set { this._message = value; }
			}
			public string junctionType
			{
				get { return this._junctionType; }
				set { this._junctionType = value; }
			}
			public int? turnAngleInDecimalDegrees
			{
				get { return this._turnAngleInDecimalDegrees; }
				set { this._turnAngleInDecimalDegrees = value; }
			}
			public string combinedMessage
			{
				get { return this._combinedMessage; }
				set { this._combinedMessage = value; }
			}
			public int? roundaboutExitNumber
			{
				get { return this._roundaboutExitNumber; }
				set { this._roundaboutExitNumber = value; }
			}
			public List<string> roadNumbers
			{
				get { return this._roadNumbers; }
				set { this._roadNumbers = value; }
			}
			public string signpostText
			{
				get { return this._signpostText; }
				set { this._signpostText = value; }
			}
			public string exitNumber
			{
				get { return this._exitNumber; }
				set { this._exitNumber = value; }
			}
		}

		public class InstructionGroup
		{
			/// <summary>
			/// Stored as given; nothing checks that first is not greater than last or that either
			/// falls inside the instruction list.
			/// </summary>
			private int _firstInstructionIndex;
			private int _lastInstructionIndex;
			private string _groupMessage;
			/// <summary>
			/// Defaults to 0 when never set, the same as a group of zero length.
			/// </summary>
			private int _groupLengthInMeters;


			public int firstInstructionIndex
			{
				get { return this._firstInstructionIndex; }
				set { this._firstInstructionIndex = value; }
			}
			public int lastInstructionIndex
			{
				get { return this._lastInstructionIndex; }
				set { this._lastInstructionIndex = value; }
			}
			public string groupMessage
			{
				get { return this._groupMessage; }
				set { this._groupMessage = value; }
			}
			public int groupLengthInMeters
			{
				get { return this._groupLengthInMeters; }
				set { this._groupLengthInMeters = value; }
			}
		}

		public class Leg
		{
			/// <summary>
			/// A leg keeps its own Summary separate from the one on Route, and the two are never
			/// combined or checked against each other here.
			/// </summary>
			private Summary _summary;
			private List<Point> _points;


			public Summary summary
			{
				get { return this._summary; }
				set { this._summary = value; }
			}
			public System.Collections.Generic.List<Point> points
			{
				get { return this._points; }
				set { this._points = value; }
			}
		}

		/// <summary>
		/// Latitude and longitude are unbounded doubles; no range check is made, and both default
		/// to 0 when unset.
		/// </summary>
		public class Point
		{

			private double _latitude;
			private double _longitude;


			public double latitude
			{
				get { return this._latitude; }
				set { this._latitude = value; }
			}
			public double longitude
			{
				get { return this._longitude; }
				set { this._longitude = value; }
			}
		}

		/// <summary>
		/// Same two fields as Point but a distinct type, so a Point2 cannot be assigned where a
		/// Point is expected without copying the values across.
		/// </summary>
		public class Point2
		{

			private double _latitude;
			private double _longitude;


			public double latitude
			{
				get { return this._latitude; }
				set { this._latitude = value; }
			}
			public double longitude
			{
				get { return this._longitude; }
				set { this._longitude = value; }
			}
		}

		public class Route
		{
			private Summary _summary;
			private List<Leg> _legs;
			/// <summary>
			/// Starts null like the other lists; each Section points into the route's points by
			/// index, not by reference.
			/// </summary>
			private List<Section> _sections;
			private Guidance _guidance;


			public Summary summary
			{
				get { return this._summary; }
				set { this._summary = value; }
			}
			public List<Leg> legs
			{
				get { return this._legs; }
				set { this._legs = value; }
			}
			public List<Section> sections
			{
				get { return this._sections; }
				set { this._sections = value; }
			}
			public Guidance guidance
			{
				get { return this._guidance; }
				set { this._guidance = value; }
			}
		}

		public class Section
		{

			/// <summary>
			/// Together with endPointIndex this marks a span of points by position; neither index
			/// is range-checked.
			/// </summary>
			private int _startPointIndex;
			private int _endPointIndex;
			private string _sectionType;
			private string _simpleCategory;
			private int _effectiveSpeedInKmh;
			private int _delayInSeconds;
			/// <summary>
			/// Kept as a raw int with no meaning assigned in this class.
			/// </summary>
			private int _magnitudeOfDelay;
			/// <summary>
			/// Null when no such block was set, so reading tec.causes needs a null check on tec
			/// first.
			/// </summary>
			private Tec _tec;



			public int startPointIndex
			{
				get { return this._startPointIndex; }
				set { this._startPointIndex = value; }
			}
			public int endPointIndex
			{
				get { return this._endPointIndex; }
				set { this._endPointIndex = value; }
			}
			public string sectionType
			{
				get { return this._sectionType; }
				set { this._sectionType = value; }
			}
			public string simpleCategory
			{
				get { return this._simpleCategory; }
				set { this._simpleCategory = value; }
			}
			public int effectiveSpeedInKmh
			{
				get { return this._effectiveSpeedInKmh; }
				set { this._effectiveSpeedInKmh = value; }
			}
			public int delayInSeconds
			{
				get { return this._delayInSeconds; }
				set { this._delayInSeconds = value; }
			}
			public int magnitudeOfDelay
			{
				get { return this._magnitudeOfDelay; }
				set { this._magnitudeOfDelay = value; }
			}
			public Tec tec
			{
				get { return this._tec; }
				set { this._tec = value; }
			}


			public override string ToString()
			{
				// Joins the three values with spaces and ends with "sec " plus a trailing space;
				// for example sectionType "A", simpleCategory "B" and delay 120 give "A B 120sec
				// ". A null string adds nothing, so a null sectionType yields " B 120sec ".
				return this.sectionType + " " + this.simpleCategory + " " + this.delayInSeconds.ToString() + "sec ";
			}
		}

		public class Summary
		{
			private int _lengthInMeters;
			private int _travelTimeInSeconds;
			private int _trafficDelayInSeconds;
			private int _trafficLengthInMeters;
			/// <summary>
			/// DateTime is not nullable, so an unset time reads as DateTime.MinValue, not null, and
			/// its Kind is whatever the assigned value carried.
			/// </summary>
			private DateTime _departureTime;
			private DateTime _arrivalTime;


			public int lengthInMeters
			{
				get { return this._lengthInMeters; }
				set { this._lengthInMeters = value; }
			}
			public int travelTimeInSeconds
			{
				get { return this._travelTimeInSeconds; }
				set { this._travelTimeInSeconds = value; }
			}
			public int trafficDelayInSeconds
			{
				get { return this._trafficDelayInSeconds; }
				set { this._trafficDelayInSeconds = value; }
			}
			public int trafficLengthInMeters
			{
				get { return this._trafficLengthInMeters; }
				set { this._trafficLengthInMeters = value; }
			}
			public DateTime departureTime
			{
				get { return this._departureTime; }
				set { this._departureTime = value; }
			}
			public DateTime arrivalTime
			{
				get { return this._arrivalTime; }
				set { this._arrivalTime = value; }
			}
		}

		public class Tec
		{
			private List<Cause> _causes;
			/// <summary>
			/// A raw int code; no mapping to any meaning exists here.
			/// </summary>
			private int _effectCode;


			public List<Cause> causes
			{
				get { return this._causes; }
				set { this._causes = value; }
			}
			public int effectCode
			{
				get { return this._effectCode; }
				set { this._effectCode = value; }
			}
		}

		public class Cause
		{

			/// <summary>
			/// Main and sub codes are kept as separate ints and are not checked against each other;
			/// both default to 0 when never set.
			/// </summary>
			private int _mainCauseCode;
			private int _subCauseCode;


			public int mainCauseCode
			{
				get { return this._mainCauseCode; }
				set { this._mainCauseCode = value; }
			}
			public int subCauseCode
			{
				get { return this._subCauseCode; }
				set { this._subCauseCode = value; }
			}
		}
	}
}

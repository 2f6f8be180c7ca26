/*
 * A map waypoint for one country or province that holds COVID-19 counts and a dated history. Its
 * display text is built from those counts and from the current mode of GlobalCasesLayer. Name and
 * Info are computed, and their setters ignore any value assigned. The previous-day percentages
 * read the last History entry and the first-case date reads the first entry, and each returns a
 * default when History is empty.
 */
using LanraVia;
using LanraVia.Db;
using LanraVia.Geo;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SylaNor.Maps.Source.Covid19
{
	public class CovidData : Waypoint
	{
		public string CountryRegions { get; set; }
		public string ProvinceState { get; set; }

		public override string Name
		{
			get
			{
				// The province adds a second line only when it is non-empty.
				return string.Format("{0}{1}: {2}   {3}  {4}",
					CountryRegions,
					string.IsNullOrEmpty(ProvinceState) ? "" : "\r\n " + ProvinceState,
					Units.FormatInt1000(GlobalCasesLayer.CovidValue(this)),
					GlobalCasesLayer.CovidPercent(this).ToString("F1") + "%",
					GlobalCasesLayer.Mode_String()
					);
			}
			// The assigned value is discarded, so the label always reflects the current counts and
			// mode.
			set { }
		}

		public override string Info
		{
			get
			{
				return string.Format(
					Localization.Text("InfoText"),
					FirstCase,
					Units.FormatInt1000(Confirmed),
					CasesPrevDayPercent.ToString("F1") + "%",
					Units.FormatInt1000(Recovered),
					RecoveredPrevDayPercent.ToString("F1") + "%",
					Units.FormatInt1000(Deaths),
					DeathPrevDayPercent.ToString("F1") + "%",
					Datetime.ToShortDateString(),
					"\nFile" + System.Environment.NewLine + "Data sources"
					);
			}
			set { }
		}

		public string Key
		{
			get
			{
				return CountryRegions + ProvinceState;
			}
		}

		public int Confirmed { get; set; }

		public int Recovered { get; set; }

		public int Deaths { get; set; }

		public double DaysDouble { get; set; }

		public string FirstCase
		{
			get
			{
				if (History.Count <= 0)
				{
					return "";
				}
				return History.First().Item1.ToShortDateString();
			}
		}

		public double CasesPrevDayPercent
		{
			get
			{
				if (History.Count <= 0)
				{
					return 0;
				}
				return History.Last().Item5;
			}
		}

		public double RecoveredPrevDayPercent
		{
			get
			{
				if (History.Count <= 0)
				{
					return 0;
				}
				return History.Last().Item6;
			}
		}

		public double DeathPrevDayPercent
		{
			get
			{
				if (History.Count <= 0)
				{
					return 0;
				}
				return History.Last().Item7;
			}
		}

		/// <summary>
		/// Item1 is the date, and Item5 to Item7 are the cases, recovered and deaths percentages
		/// versus the previous day.
		/// </summary>
		public List<Tuple<DateTime, int, int, int, double, double, double>> History { get; set; }
	}
}

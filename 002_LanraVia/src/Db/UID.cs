/*
 * Identifies an item in the program's data (connection, folder, database, category, track, route,
 * point, GPS device and so on) by a path, a datatype and up to four ids, and moves between three
 * forms of that identity. Create(IMarkEx) builds one from a displayed mark and its view model,
 * ToString turns it into a pipe-separated string, and Create(string) parses that string back.
 * Parent climbs one level of the hierarchy, while IsChildOf and IsEqual compare two identities.
 * FindMark chains the string parser with a route lookup across the loaded databases.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;

namespace LanraVia.Db
{
	public class UID
	{
		/// <summary>
		/// e.g. qvm:///blah/poi.qvmdb
		/// </summary>
		public string             Path     = string.Empty;
		
		/// <summary>
		/// The ID of the item, can me the trackID, or the route ID etc.
		/// </summary>
		public int               IdParent;
		/// <summary>
		/// The categorie ID of the item
		/// </summary>
		public int               IdCat;
		/// <summary>
		/// The ID of the object iself (trackpoint)
		/// </summary>
		public int               Id;

		/// <summary>
		/// Session-only id taken from markex.ID in Create; IsEqual matches on it before anything
		/// else, and ToString writes it only when Id and IdCat are both zero.
		/// </summary>
		public long              IdTmp;

		public EnumsConsts.eDatatypes Datatype;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public UID()
		{
			
		}

		public static UID Empty
		{
			[MethodImpl(MethodImplOptions.NoInlining)] get 
			{
				return new UID();
			}
		}
		public bool IsValid
		{
			[MethodImpl(MethodImplOptions.NoInlining)] get 
			{
				// Compares the enum's underlying value, so a new UID with no path and the default
				// Datatype counts as invalid.
				return !string.IsNullOrEmpty(this.Path) || this.Datatype > 0;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool IsChildOf(UID otheruid)
		{
			// Path containment is case-invariant, and the check is skipped when the other path is
			// null; items under a path containing "Cache" still count as children of any
			// GpsDevice.
			if (otheruid.Path != null && !this.Path.ContainsCaseInvariant(otheruid.Path))
			{
				if (this.Path.Contains("Cache") && otheruid.Datatype == EnumsConsts.eDatatypes.GpsDevice)
				{
					return true;
				}
				return false;
			}

			// Once the other side names a category, paths must be exactly equal (case-sensitive),
			// stricter than the containment test above.
			if (otheruid.IdCat != 0 && !string.Equals(otheruid.Path, this.Path)) return false;
			if (otheruid.IdCat != 0 && this.IdCat != 0 && otheruid.IdCat != this.IdCat) return false;
			// Example: a trackpoint with IdParent 7 is a child of a track UID with Id 7 and a
			// matching path and category, but not of one with Id 8.
			if (this.IdParent != 0 && otheruid.Id != this.IdParent) return false;
			return true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool IsEqual(UID otheruid)
		{
			//only temp id in current session.
			if (this.IdTmp != 0 && otheruid != null && otheruid.IdTmp == this.IdTmp) return true;

			// Otherwise the path matches ignoring case and the three ids and the datatype must all
			// be equal.
			if (otheruid != null && string.Equals(otheruid.Path, this.Path, StringComparison.CurrentCultureIgnoreCase) 
					&& otheruid.IdParent == this.IdParent 
					&& otheruid.IdCat == this.IdCat 
					&& otheruid.Id == this.Id 
					&& otheruid.Datatype == this.Datatype) return true;
			
			
			return false;
		}

		[JsonIgnore]
		public UID Parent
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				try
				{
					switch (this.Datatype)
					{
						case EnumsConsts.eDatatypes.Trackpoint:
							// Points store their owner's id in IdParent, so the parent track or
							// route takes it as its Id and keeps the category.
							return new UID() { Path = this.Path, Datatype = EnumsConsts.eDatatypes.Track, IdCat = this.IdCat, Id = this.IdParent };
						case EnumsConsts.eDatatypes.RouteWP:
							return new UID() { Path = this.Path, Datatype = EnumsConsts.eDatatypes.Route, IdCat = this.IdCat, Id = this.IdParent };
						case EnumsConsts.eDatatypes.Database:
						case EnumsConsts.eDatatypes.Folder:
							var dirstring = System.IO.Path.GetDirectoryName(this.Path);
							if(dirstring == null) return null;
							// The containing directory of an external path is treated as a
							// Connection, any other directory as a Folder.
							var datatype = dirstring.StartsWith("external:") ? EnumsConsts.eDatatypes.Connection : EnumsConsts.eDatatypes.Folder;
							return new UID() {Path = dirstring, Datatype = datatype };
						case EnumsConsts.eDatatypes.Connection:
							return Empty;
						case EnumsConsts.eDatatypes.GpsDevice:
							return new UID() { Path = "gpsdevices:", Datatype = EnumsConsts.eDatatypes.Folder };
						case EnumsConsts.eDatatypes.Waypoint:
						case EnumsConsts.eDatatypes.Route:
						case EnumsConsts.eDatatypes.Track:
						case EnumsConsts.eDatatypes.Map:
						case EnumsConsts.eDatatypes.Drawing:
						case EnumsConsts.eDatatypes.Project:
						case EnumsConsts.eDatatypes.Photo:
							// Example: a waypoint with IdCat 3 yields a Categorie UID whose Id and
							// IdCat are both 3, whose own Parent is then the Database with the
							// same path.
							return new UID() { Path = this.Path, Id = this.IdCat, IdCat = this.IdCat, Datatype = EnumsConsts.eDatatypes.Categorie };
						case EnumsConsts.eDatatypes.Categorie:
							return new UID() { Path = this.Path, Datatype = EnumsConsts.eDatatypes.Database };

						default:
							return Empty;
					}

					
				}
				catch (Exception)
				{
				}
				return Empty;
			}
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string ToString()
		{
			//Tracks from gpsDevices os not in database and we need to distiguish the tracks by TmpID instead
			if (this.Id == 0 && this.IdCat == 0 && this.IdTmp != 0)
			{ 
				// Example: "p|datatype|0|0|0|42", a sixth field that Create(string) reads back
				// into IdTmp.
				return this.Path + "|" + ((int)this.Datatype) + "|" + this.IdCat + "|" + this.Id + "|" + this.IdParent+ "|" + this.IdTmp;
			}
			
			return this.Path + "|" + ((int)this.Datatype) + "|" + this.IdCat + "|" + this.Id + "|" + this.IdParent;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string ToStringRelativePath(IDbOperations dboperations)
		{
			// Path is overwritten with its relative form and stays that way after the call;
			// dboperations is not used.
			this.Path = Files.Rootfolder.ToQvmPath(this.Path);
			return this.ToString();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static UID Create(IMarkEx markex)
		{
			try
			{
				IMark mark       = markex.Mark;
				ViewModel viewmodel = markex.Viewmodel;

				UID uid = new UID();
				uid.IdTmp     = markex.ID;
				// The datatype chosen from the mark selects which branch below fills Path and the
				// ids; any exception in them returns Empty.
				uid.Datatype = DbHelper.Datatype(mark);
				if (uid.Datatype == EnumsConsts.eDatatypes.Connection)
				{
					uid.Path = "external:" + mark.Name;
				}
				else if (uid.Datatype == EnumsConsts.eDatatypes.Folder)
				{
					uid.Path = mark.Source;
				}
				else if (uid.Datatype == EnumsConsts.eDatatypes.Database)
				{
					if (markex.ExternalDataProvider() != null) uid.Path = System.IO.Path.Combine("external:", mark.Source, mark.Name);
					else uid.Path = mark.Source;
				}
				else if (uid.Datatype == EnumsConsts.eDatatypes.Categorie)
				{
					uid.Path  = viewmodel?.Path;
					uid.IdCat = mark.Id;
					uid.Id    = mark.Id;
				}
				else if (uid.Datatype == EnumsConsts.eDatatypes.GpsDevice)
				{
					if (!string.IsNullOrEmpty(mark.Source))
					{
						// A GPS device that has a Source is identified as a Database at that path.
						uid.Datatype = EnumsConsts.eDatatypes.Database;
						uid.Path     = mark.Source;
					}
					else
					{
						uid.Path = "gpsdevices:" + mark.Name;
					}
				}
				else if (uid.Datatype == EnumsConsts.eDatatypes.Trackpoint)
				{
					uid.Path     = viewmodel?.Path;
					uid.Id       = mark.Id;
					uid.IdParent = (mark as IMarkPoint).IdParent;
					// The category is copied from the owning track so Parent and the IdCat checks
					// in IsChildOf work for the point.
					Track relative_track = viewmodel.GetTrack(uid.IdParent);
					if (relative_track != null)
					{
						uid.IdCat = relative_track.IdCat;
					}
				}
				else if (uid.Datatype == EnumsConsts.eDatatypes.RouteWP)
				{
					uid.Path     = viewmodel?.Path;
					uid.Id       = mark.Id;
					uid.IdParent = (mark as IMarkPoint).IdParent;
					Route relative_Route = viewmodel.GetRoute(uid.IdParent);
					if (relative_Route != null)
					{
						uid.IdCat = relative_Route.IdCat;
					}

				}
				else
				{
					// Without a view model the mark's Source is used, falling back to its Name.
					if (viewmodel == null) uid.Path = markex.Mark.Source ?? markex.Mark.Name;
					else uid.Path = viewmodel.Path;

					uid.IdCat = mark.IdCat;
					uid.Id    = mark.Id;
				}

				return uid;
			}
			catch (Exception)
			{
				return Empty;
			}
		}

		// It parses an UID-string into an UID-Struct
		// The purpose of the uid-string is to transfomr data where it is in uniquely identifiable string.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static UID Create(string uidstring, LanraVia.Db.IDbOperations dboperations_not_used = null)
		{
			if (string.IsNullOrEmpty(uidstring)) return null;

			UID uid = new UID();

			try
			{
				// Fields follow ToString's order: path, datatype, IdCat, Id, IdParent and an
				// optional IdTmp; ToRealPath reverses the ToQvmPath conversion.
				string[] arr = uidstring.Split('|');
				{
					uid.Path     = Files.Rootfolder.ToRealPath(arr[0]);
					// int.Parse throws on a bad datatype, and a string with too few fields throws
					// on indexing; the catch keeps whatever was set, so "x|5" returns a UID with
					// path and datatype only.
					uid.Datatype = (EnumsConsts.eDatatypes)int.Parse(arr[1]);
					int.TryParse(arr[2], out uid.IdCat);
					int.TryParse(arr[3], out uid.Id);
					int.TryParse(arr[4], out uid.IdParent);
					if (arr.Length > 5) long.TryParse(arr[5], out uid.IdTmp);
				}
			}
			catch (Exception)
			{
			}

			return uid;
		}

		/// <summary>
		/// Find a route mark from an UID
		/// </summary>
		/// <param name="uidstring"></param>
		/// <param name="alldbs">the databases to search in</param>
		/// <returns></returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static IMarkEx FindMark(string uidstring, System.Collections.Generic.List<ViewModel> alldbs)
		{

			if(string.IsNullOrEmpty(uidstring)) return null;
			var uid = Create(uidstring);
			// Path comparison here is ordinal and case-sensitive, and only uid.Id is used, looked
			// up as a route id, so null comes back when no database or route matches.
			ViewModel viewmodel  = alldbs.FirstOrDefault(a => a.Path == uid.Path);
			if (viewmodel != null)
				{
					Route route = viewmodel.GetRoute(uid.Id);
					if (route != null)
					{
						return DbHelper.NewMarkEx(route, viewmodel, null, null);
					}
					
				}

				return null;
		}
	}
}

/*
 * Describes a routing profile as a bit set holding an engine and a vehicle, plus extra options, a
 * router database file name, a Blocked list and an optional Truck. Every constructor stores its
 * flags through the masking Flags setter and then runs CheckValid. CheckValid falls back to
 * offroad-shortest when no engine is chosen and supplies a default Truck for the truck vehicle.
 * Query properties test single bits to classify the profile, and ToString, Hint and EngineWiki
 * turn the same bits into display text and a help anchor. Equals compares only engine, vehicle and
 * RouterDb, while EqualsFull also compares the options and the Blocked list.
 */
using LanraVia.Db;
using LanraVia.Localization;
using LanraVia.Maps;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;

namespace LanraVia.Navi.Profiles
{
    public class Profile
    {
        List<double> fpt;
        Truck fpu;
        OptionFlags _flags;
        string fpv;
        MoreOptionFlags fpw;
        bool fpx;
        bool fpy;
        double fpz;

        /// <summary>
        /// Public read/write list, so XmlSerializer writes it with the profile; EqualsFull compares
        /// it by reference.
        /// </summary>
        public List<double> Blocked
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return fpt; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { fpt = value; }
        }

        /// <summary>
        /// Set only by the four-argument constructor or by CheckValid; it is not part of either
        /// equality check.
        /// </summary>
        public Truck Truck
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return fpu; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { fpu = value; }
        }

        /// <summary>
        /// Builds a new instance on each read, so callers can change the result without affecting
        /// other profiles.
        /// </summary>
        public static Profile CreateOffroadProfile
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return new Profile(OptionFlags.EngineOffroad | OptionFlags.VehicleShortest); }
        }

        /// <summary>
        /// Goes through the same Flags setter and CheckValid as every other constructor.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Profile() : this(OptionFlags.EngineNone) { }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Profile(OptionFlags flags)
        {
            Flags = flags;
            CheckValid();
        }

        /// <summary>
        /// Takes raw bits, for example from stored settings; any bit outside the known engine and
        /// vehicle values is dropped by the Flags setter.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Profile(int flags)
        {
            Flags = (OptionFlags)flags;
            CheckValid();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Profile(OptionFlags flags, string qmrfile)
        {
            Flags = flags;
            RouterDb = qmrfile;
            CheckValid();
        }

        /// <summary>
        /// Sets Truck before CheckValid runs, so a supplied truck is kept and the default one is
        /// created only when none was passed.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Profile(int flags, string qmrfile, Truck truck)
        {
            Flags = (OptionFlags)flags;
            RouterDb = qmrfile;
            Truck = truck;
            CheckValid();
        }

        /// <summary>
        /// Must run after Flags and Truck are assigned, which is why each constructor calls it
        /// last.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void CheckValid()
        {
            // When no engine is chosen, all flags are replaced, including any vehicle bits. For
            // example, a profile built from VehicleCar alone ends up as EngineOffroad with
            // VehicleShortest.
            if (Engine == OptionFlags.EngineNone)
            {
                Flags = OptionFlags.EngineOffroad | OptionFlags.VehicleShortest;
            }
            // Compares the whole vehicle part for equality. If another vehicle bit is set
            // alongside VehicleTruck, no default Truck is created.
            if (Vehicle == OptionFlags.VehicleTruck)
            {
                if (Truck == null)
                {
                    Truck = new Truck();
                }
            }
        }

        /// <summary>
        /// A new Bing fastest profile on each read.
        /// </summary>
        public static Profile DefaultProfile
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return new Profile(OptionFlags.EngineOnroadBing | OptionFlags.VehicleFastest); }
        }

        public static Profile NoProfile
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return new Profile(OptionFlags.EngineNone); }
        }


        /// <summary>
        /// Through XmlSerializer, deserialized values also pass through this setter.
        /// </summary>
        public OptionFlags Flags
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _flags; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // Keeps only the listed engine and vehicle bits; every other bit in the incoming
                // value is discarded. Because SetFlag and the constructors assign through this
                // setter, Flags never holds an unknown bit, but it can hold more than one engine
                // or vehicle.
                _flags = value &
                 ( OptionFlags.EngineNone
                 | OptionFlags.EngineGraphhopper
                 | OptionFlags.EngineOnroadTelogis
                 | OptionFlags.EngineOffroad
                 | OptionFlags.EngineOnroadGoogle
                 | OptionFlags.EngineRoadbook
                 | OptionFlags.EngineOnroadQMR
                 | OptionFlags.EngineOnroadBing
                 | OptionFlags.EngineOnroadMicrosoft
                 | OptionFlags.EngineOSRM
                 | OptionFlags.EngineTomTom

                 | OptionFlags.VehicleWalking
                 | OptionFlags.VehicleCar
                 | OptionFlags.VehicleFastest
                 | OptionFlags.VehicleShortest
                 | OptionFlags.VehicleBicycle
                 | OptionFlags.Vehicle4x4
                 | OptionFlags.VehiclePublic
                 | OptionFlags.VehicleMotorcycle
                 | OptionFlags.VehicleScooter
                 | OptionFlags.VehicleHiking
                 | OptionFlags.VehicleMotorcycleCurvy
                 | OptionFlags.VehicleSmallTruck
                 | OptionFlags.VehicleTruck
                 | OptionFlags.VehicleMoutainbike
                 | OptionFlags.VehicleRacebike
                 );
            }
        }

        public string RouterDb
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return fpv; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { fpv = value; }
        }

        /// <summary>
        /// Isolates the engine bits; EngineWiki switches on this exact value, so a mix of engines
        /// matches none of its cases.
        /// </summary>
        public OptionFlags Engine
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return Flags & OptionFlags.EngineMask;
            }
        }

        /// <summary>
        /// Kept separately from Flags and not masked, so any value assigned here is stored as
        /// given.
        /// </summary>
        public MoreOptionFlags MoreOptions
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return fpw; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { fpw = value; }
        }

        /// <summary>
        /// Isolates the vehicle bits, including the Fastest and Shortest choices if they lie inside
        /// VehicleMask.
        /// </summary>
        public OptionFlags Vehicle
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return Flags & OptionFlags.VehicleMask; }
        }

        /// <summary>
        /// All Is... properties, ToString and Hint classify the profile through this bit test on
        /// the masked Flags.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool HasFlag(OptionFlags flag)
        {
            bool result = HelperX.IsFlagSet((int)Flags, (int)flag);
            Flags.HasFlag(flag);
            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool HasOption(MoreOptionFlags flag)
        {
            return MoreOptions.HasFlag(flag);
        }

        /// <summary>
        /// Clears only the given bits of MoreOptions and leaves the others as they were.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ClearOption(MoreOptionFlags flag)
        {
            MoreOptions = (MoreOptionFlags)HelperX.FlagClear((int)MoreOptions, (int)flag);
        }

        /// <summary>
        /// ORs the bit in and passes the result through the masking setter. It does not rerun
        /// CheckValid, so adding a second engine leaves Engine holding both.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetFlag(OptionFlags flag)
        {
            Flags |= flag;
        }

        public bool IsRoadbook
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return HasFlag(OptionFlags.EngineRoadbook); }
        }

        public bool IsOffroad
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return HasFlag(OptionFlags.EngineOffroad); }
        }


        /// <summary>
        /// The QMR and Telogis engines are the two for which IsOk requires a RouterDb.
        /// </summary>
        public bool IsQmr
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return HasFlag(OptionFlags.EngineOnroadQMR); }
        }


        public bool IsTelogis
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return HasFlag(OptionFlags.EngineOnroadTelogis); }
        }

        public bool HasRouterDb
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return IsQmr || IsTelogis; }
        }

        /// <summary>
        /// True for every profile that is neither offroad nor roadbook, whatever its engine bits.
        /// </summary>
        public bool IsOnroad
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return !IsOffroad && !IsRoadbook; }
        }

        public bool IsWalking
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return HasFlag(OptionFlags.VehicleWalking) || HasFlag(OptionFlags.VehicleHiking);
            }
        }

        public bool IsBicycle
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return HasFlag(OptionFlags.VehicleBicycle) || HasFlag(OptionFlags.VehicleMoutainbike) || HasFlag(OptionFlags.VehicleRacebike);
            }
        }

        public bool IsNotMotorized
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return IsWalking || IsBicycle;
            }
        }

        /// <summary>
        /// Both bits are needed; a truck vehicle on any other engine returns false.
        /// </summary>
        public bool IsTruck
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return HasFlag(OptionFlags.EngineTomTom) && HasFlag(OptionFlags.VehicleTruck);
            }
        }

        /// <summary>
        /// Only these four engines count as online here; every other engine returns false.
        /// </summary>
        public bool NeedInternetForRecalc
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return HasFlag(OptionFlags.EngineOnroadGoogle)
                       || HasFlag(OptionFlags.EngineGraphhopper)
                       || HasFlag(OptionFlags.EngineTomTom)
                       || HasFlag(OptionFlags.EngineOnroadBing);
            }
        }

        /// <summary>
        /// XmlIgnore keeps this and the next two runtime values out of saved profiles, so they are
        /// at their defaults after deserialization.
        /// </summary>
        [XmlIgnore]
        public bool QmrContracted
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return fpx; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { fpx = value; }
        }

        [XmlIgnore]
        public bool QuickCalc
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return fpy; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { fpy = value; }
        }

        [XmlIgnore]
        public double CurrentCourse
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return fpz; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                fpz = value;
            }
        }

        /// <summary>
        /// Blocked is compared with ==, which for a List matches only the same instance or two
        /// nulls. Truck and the ignored runtime values are not compared.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool EqualsFull(Profile other)
        {
            if (other == null)
            {
                return false;
            }
            return Flags == other.Flags && MoreOptions == other.MoreOptions &&
                   RouterDb == other.RouterDb &&
                   Blocked == other.Blocked;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool Equals(Object obj)
        {
            Profile profile = obj as Profile;

            if (profile == null)
            {
                return false;
            }

            // Combines the vehicle and engine parts so that one integer comparison checks both;
            // MoreOptions and Blocked do not affect the result.
            OptionFlags engvehicles = Vehicle | Engine;
            OptionFlags engvehicles2 = profile.Vehicle | profile.Engine;

            return ( int )engvehicles == ( int )engvehicles2  && RouterDb == profile.RouterDb;
        }

        /// <summary>
        /// Always assigns reasonifnot, with an empty string on success, so callers can show it
        /// directly. A null profile is checked first, then the two engines that need a router
        /// database file.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsOk(Profile profile, out string reasonifnot)
        {
            if (profile == null)
            {
                reasonifnot = "profile is null";
                return false;
            }
            if (profile.IsQmr)
            {
                if (string.IsNullOrEmpty(profile.RouterDb))
                {
                    reasonifnot = "Please install at least one *.qmr-file in QVX_Data\\Routing";
                    return false;
                }
            }
            if (profile.IsTelogis)
            {
                if (string.IsNullOrEmpty(profile.RouterDb))
                {
                    reasonifnot = "Please install at least one *.qgbfs-file in QVX_Data\\Routing";
                    return false;
                }
            }
            reasonifnot = String.Empty;
            return true;
        }

        /// <summary>
        /// global helper to use Engine options
        /// </summary>
        public static bool IncludeEgineInToString = true;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string ToString()
        {
            string engine = "";
            
            string vehicle = "";


            // The first matching engine wins, in this order; if none of the bits match, engine
            // stays empty.
            if (IsOffroad)
            { engine = AppResources.NaviLineofsight; }
            else if (IsRoadbook)
            {
                engine = "Roadbook";
            }
            else if (HasFlag(OptionFlags.EngineOnroadGoogle))
            {
                engine = "Google (online)";
            }
            else if (HasFlag(OptionFlags.EngineOnroadBing))
            {
                engine = "Bing (online)";
            }
            else if (HasFlag(OptionFlags.EngineOnroadTelogis))
            {
                engine = "HERE (offline)";
            }
            else if (HasFlag(OptionFlags.EngineOnroadMicrosoft))
            {
                engine = "Microsoft Maps (on/offline)";
            }
            else if (HasFlag(OptionFlags.EngineOnroadQMR))
            {
                engine = "QMR (offline)";
            }
            else if (HasFlag(OptionFlags.EngineGraphhopper))
            {
                engine = "Graphhopper (online)";
            }
            else if (HasFlag(OptionFlags.EngineTomTom))
            {
                engine = "TomTom (online)";
            }
            else if (HasFlag(OptionFlags.EngineOSRM))
            {
                engine = "OSRM (online, debug)";
            }
            else if (HasFlag(OptionFlags.EngineNone))
            {
                engine = "-";
            }
       
            // Indexes 0 to 4 of the resource are used below as shortest, fastest, car, walking and
            // bicycle, so the resource must split into at least five parts.
            string[] options = AppResources.NaviOptions.Split('|');
            
            // Replaces the car label for the whole call, so on that platform VehicleCar is shown
            // as a motorcycle.
            if (PlatformDependant.IsERX)
            {
                options[2] = AppResources.Motorcycle;
            }
            
            // The first match wins; 4x4 is tested before car, so a profile with both bits reads as
            // 4x4.
            if (HasFlag(OptionFlags.VehicleWalking))
            {
                vehicle = options[3];
            }
            else if (HasFlag(OptionFlags.VehicleBicycle))
            {
                vehicle = options[4];
            }
            else if (HasFlag(OptionFlags.Vehicle4x4))
            {
                vehicle = "4x4";
            }
            else if (HasFlag(OptionFlags.VehicleCar))
            {
                vehicle = options[2];
            }
            else if (HasFlag(OptionFlags.VehicleMotorcycle))
            {
                vehicle = AppResources.Motorcycle;
            }
            else if (HasFlag(OptionFlags.VehicleMotorcycleCurvy))
            {
                vehicle = LocalizedStrings.LocalizeEnum(OptionFlags.VehicleMotorcycleCurvy);
            }
            else if (HasFlag(OptionFlags.VehicleSmallTruck))
            {
                vehicle = LocalizedStrings.LocalizeEnum(OptionFlags.VehicleSmallTruck);
            }
            else if (HasFlag(OptionFlags.VehicleTruck))
            {
                vehicle = LocalizedStrings.LocalizeEnum(OptionFlags.VehicleTruck);
            }
            else if (HasFlag(OptionFlags.VehicleMoutainbike))
            {
                vehicle = LocalizedStrings.LocalizeEnum(OptionFlags.VehicleMoutainbike);
            }
            else if (HasFlag(OptionFlags.VehicleRacebike))
            {
                vehicle = LocalizedStrings.LocalizeEnum(OptionFlags.VehicleRacebike);
            }
            else if (HasFlag(OptionFlags.VehicleScooter))
            {
                vehicle = LocalizedStrings.LocalizeEnum(OptionFlags.VehicleScooter);
            }
            else if (HasFlag(OptionFlags.VehicleHiking))
            {
                vehicle = LocalizedStrings.LocalizeEnum(OptionFlags.VehicleHiking);
            }
            else if (HasFlag(OptionFlags.VehiclePublic))
            {
                vehicle = LocalizedStrings.LocalizeEnum(OptionFlags.VehiclePublic);
            }
            // Appends the fastest or shortest label to the vehicle text with a space, so even a
            // profile without a vehicle type gets vehicle text from these two bits.
            if (HasFlag(OptionFlags.VehicleFastest))
            {
                HelperX.AddToString(ref vehicle, " ", options[1]);
            }
            else if (HasFlag(OptionFlags.VehicleShortest))
            {
                HelperX.AddToString(ref vehicle, " ", options[0]);
            }

            // With no vehicle text, only the engine is shown. Otherwise the engine is prefixed
            // when the static switch is on, and Trim removes the space left when the engine is
            // empty. For example, offroad with shortest gives the line-of-sight label, a space and
            // options[0].
            var result = vehicle == "" ? engine : IncludeEgineInToString
                ? (engine + " " + vehicle).Trim()
                : vehicle;

            // Appended after the choice above, so the marker shows even when only the engine name
            // is returned.
            if (QmrContracted)
            {
                result += " (c)";
            }

            return result;
        }

        public string Hint
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Vehicles without a specific hint return this text alone, with no blank line
                // added.
                string main = ToString();
                string subhint;
                // Tested in its own order: curvy motorcycle and the other specific types come
                // before walking and bicycle, so a profile with several vehicle bits can pick a
                // different type here than in ToString.
                if (HasFlag(OptionFlags.VehicleMotorcycleCurvy))
                {
                    subhint = AppResources.ProfileHintVehicleMotorcycleCurvy;
                }
                else if (HasFlag(OptionFlags.VehicleSmallTruck))
                {
                    subhint = AppResources.ProfileHintVehicleSmallTruck;
                }
                else if (HasFlag(OptionFlags.VehicleTruck))
                {
                    subhint = AppResources.ProfileHintVehicleTruck;
                }
                else if (HasFlag(OptionFlags.VehicleMoutainbike))
                {
                    subhint = AppResources.ProfileHintVehicleMoutainbike;
                }
                else if (HasFlag(OptionFlags.VehicleRacebike))
                {
                    subhint = AppResources.ProfileHintVehicleRacebike;
                }
                else if (HasFlag(OptionFlags.VehicleScooter))
                {
                    subhint = AppResources.ProfileHintVehicleScooter;
                }
                else if (HasFlag(OptionFlags.VehicleHiking))
                {
                    subhint = AppResources.ProfileHintVehicleHiking;
                }
                else if (HasFlag(OptionFlags.VehicleWalking))
                {
                    subhint = AppResources.ProfileHintVehicleWalking;
                }
                else if (HasFlag(OptionFlags.VehicleBicycle))
                {
                    subhint = AppResources.ProfileHintVehicleBicycle;
                }
                else if (HasFlag(OptionFlags.VehiclePublic))
                {
                    subhint = "requests directions or distance via public transit routes (where available)";
                }
                else return main;
                return $"{main}\n\n{subhint}";
            }
        }

        public string EngineWiki
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Every result starts with this anchor base; unmatched or combined engine values
                // return it with no suffix.
                var baseurl = @"40_tourplanning:40_engines#";
                switch (Engine)
                {
                    case OptionFlags.EngineGraphhopper:
                        return baseurl + "graphhopper";
                    case OptionFlags.EngineOffroad:
                        return baseurl + "offroad";
                    case OptionFlags.EngineOnroadGoogle:
                        return baseurl + "google";
                    case OptionFlags.EngineOnroadTelogis:
                        return baseurl + "here";
                    case OptionFlags.EngineOnroadQMR:
                        return baseurl + "qmr";
                    case OptionFlags.EngineOnroadBing:
                        return baseurl + "bing";
                    case OptionFlags.EngineTomTom:
                        return baseurl + "tomtom";
                    case OptionFlags.EngineOnroadMicrosoft:
                        return baseurl + "microsoft_maps";
                    default:
                        return baseurl;
                }
            }
        }
    }
}

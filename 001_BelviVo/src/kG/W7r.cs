/*
 * Holds one licence record read from JSON and works out how the licence stands for a given device.
 * SetupActivationStatus first purges returned activations, then picks an ActivationStatus from the
 * article number, the lock flag, the device's and client's activations, MaxUsage and the other
 * licences with the same article number. The Is… and CanOrder… predicates read that status, so
 * their answers follow the last SetupActivationStatus call or the value read from JSON. Expiry is
 * counted from the earliest activation with Status 0 (or Created when there is none) plus
 * UsageDays and LeftoverDays. AddActivation and ReplaceActivations raise a change flag that oVh
 * reports and SetupActivationStatus clears.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using LanraVia.Localization;
using User = QvxUserShared.User;

namespace kG
{
    public class W7r : IEquatable<W7r>
	{
		[JsonProperty("Id")]                               public int Id { get; set; }
        [JsonProperty("Updated")]                          public DateTime Updated { get; set; }
        [JsonProperty("Created")]                          public DateTime Created { get; set; }
        [JsonProperty("ClientId")]                         public int ClientId { get; set; }
        [JsonProperty("Serial")]                           public String Serial { get; set; }
        [JsonProperty("QvArticleNo")]                      public String QvArticleNo { get; set; }
        [JsonProperty("MaxUsage")]                         public int MaxUsage { get; set; }
        [JsonProperty("Locked")]                           public Int16 Locked { get; set; }
        [JsonProperty("UsageDays")]                        public int UsageDays { get; set; }
        [JsonProperty("LeftoverDays")]                     public double LeftoverDays { get; set; }
        [JsonProperty("DownloadLink")]                     public String DownloadLink { get; set; }
        [JsonProperty("DownloadInfo")]                     public String DownloadInfo { get; set; }
        [JsonProperty("ImportStatus")]                     public int ImportStatus { get; set; }

	    private String name;
        [JsonProperty("Name")]
        public string Name
        {
            get
            {
                if (string.IsNullOrEmpty(name))
                {
                    // Filled once from QvArticleNo on the first read that finds the name empty,
                    // then cached; a set value takes precedence.
                    name = uAF.Fae(QvArticleNo);
                }
				return name;
            }
            set => name = value;
        }

		[JsonProperty("OrderStatus")]                      public String OrderStatus { get; set; }
        [JsonProperty("ActivationStatus")]                 public QvxUserShared.User.ModuleActivationStatus ActivationStatus { get; set; }
        [JsonProperty("Activations")]                      public List<DeviceModule> Activations { get; set; } = new List<DeviceModule>();
        [JsonProperty("Activation")]                       public DeviceModule Activation { get; set; }

        /// <summary>
        /// Set by AddActivation and ReplaceActivations and cleared at the start of
        /// SetupActivationStatus, so oVh reports changes made since the last status setup.
        /// </summary>
        private bool activationsChanged;



        /// <summary>
        /// For the listed article numbers, a UsageDays of 0 becomes 365, so Expires yields a real
        /// date instead of the default that IsPerpetual treats as never expiring.
        /// </summary>
        internal void FixLicenses()
        {
            switch (QvArticleNo)
            {
                case uAF._QvArticleNoExtTeamAutomationServer: 
                case uAF._QvArticleNoExtTeamLicenseServer: 
                case uAF._QvArticleNoExtPro: 
                case uAF._QvArticleNoExtPlus: 
                case uAF._QvArticleNoExtAutomationStudio: 
                case uAF._QvArticleNoExtTeam: 
                    if (UsageDays == 0) { UsageDays = 365; }
                     break;
            }
        }


		public void AddActivation(DeviceModule activation)
        {
            this.Activations.Add(activation);
            activationsChanged = true;
        }
        public void ReplaceActivations(List<DeviceModule> activations)
        {
            this.Activations = activations;
            activationsChanged = true;
        }

        /// <summary>
        /// Needs Activation to be set, which only happens when SetupActivationStatus found an entry
        /// for the device. The clone gets Status 6 and is appended, so the next
        /// RemoveOldActivations removes it together with another entry for the same DeviceId.
        /// </summary>
        public DeviceModule ReturnActivation()
        {
            var a = Activation.Clone();
            a.Status = 6;
            a.Created = DateTime.Now;
            AddActivation(a);
            return a;
        }

        public DateTime Aktiveringsdatum
        {
            get
            {
                if (Activations == null) { return this.Created; }
                // Sorting by Created before the filtered FirstOrDefault picks the earliest entry
                // with Status 0.
                var first = Activations.OrderBy(a => a.Created).FirstOrDefault(a => a.Status == 0);
                if (first == null) { return this.Created; }
                return first.Created;
            }
        }
        
        public DateTime Expires
        {
            get 
            {
                if (UsageDays != 0)
                {
                    // Example: UsageDays 365 and LeftoverDays 10.5 give an expiry 375.5 days after
                    // Aktiveringsdatum. A UsageDays of 0 returns default(DateTime), year 1, which
                    // IsExpired and IsPerpetual read as no expiry.
                    return Aktiveringsdatum + TimeSpan.FromDays(UsageDays + LeftoverDays);
                }
                else
                {
                    return default(DateTime);
                }
            }
        }

        public Int32 ActUsage
        {
            // Counts every entry, including return entries that have not been purged yet.
            get { return this.Activations.Count; }
        }

        /// <summary>
        /// Edits the licence's own list in place and does not raise the change flag.
        /// </summary>
        public static void RemoveOldActivations(W7r license)
        {
            List<DeviceModule> acts = license.Activations;
            // On an empty list the cap is 0; Find returns null on the first pass and the loop
            // ends.
            int maxIterations = acts.Count*25; //hur många jobb man vill lägga på att göra detta..
			int i = 0;

            // Each pass removes the first Status 6 entry and, if present, one entry for the same
            // DeviceId with another status. Example: [dev1 Status 0, dev1 Status 6] removes the
            // Status 6 entry, then the Status 0 entry, leaving the list empty.
            for (; ; )
            {
                //för varje de her ska vi ta bort de aktiveringar som gäller för det här + raden under!
                DeviceModule found = acts.Find(a => a.Status == 6);
                if (found == null) { break; }
                acts.Remove(found);
                DeviceModule whatElse = acts.Find(a=>a.Status!= found.Status && a.DeviceId == found.DeviceId);
                if (whatElse != null) { acts.Remove(whatElse); }
                i++;
                if (i > maxIterations) { break; }   //finns risk för oändliga loopar
            }
        }

        internal void SetupActivationStatus(AAI device, List<W7r> withSameArticleNo) 
        {
            Activation = null;
            activationsChanged = false;
            // Runs one pass only; each break jumps to the end once a status is chosen.
            for (; ; )
            {
                RemoveOldActivations(this);

                if (!IsServerOrWorkstationOrOP())
                {
                    // Only articles outside IsServerOrWorkstationOrOP reach this check, and
                    // articles that are also outside uAF._QvArticleNoOps become Useless.
                    if (!uAF._QvArticleNoOps.Contains(QvArticleNo))
                    {
                        ActivationStatus = User.ModuleActivationStatus.Useless;
                        break;
                    }
                    else
                    {
                        // Example: an ops article other than OpsUserIncCal and OpsUserFull with
                        // MaxUsage 1 is raised to 2, while those two are held at 1.
                        if (QvArticleNo == uAF._QvArticleNoOpsUserIncCal || QvArticleNo == uAF._QvArticleNoOpsUserFull || IsServerOrWorkstationOrOP() || IsEvents())
                        {
                            this.MaxUsage = 1;
                        }
                        else
                        {
                            if (this.MaxUsage == 1) { this.MaxUsage = 2; }
                        }
                    }
                }

                if(IsLocked())
                {
                    ActivationStatus = User.ModuleActivationStatus.NotAvailable;
                    break;
                }

                if (Activations.Count == 0)
                {
                    // With no activations of its own, the licence is Available when another
                    // licence with the same article number is Activated and not expired.
                    if (withSameArticleNo.Any(m => m.QvArticleNo.Equals(this.QvArticleNo) && m.IsActive() && !m.IsExpired()))
                    {
                        //fanns en activation (ex) i samma grupp
                        ActivationStatus = User.ModuleActivationStatus.Available;
                        break;
                    }

                    if (IsInOrder()) 
                    {
                        ActivationStatus = User.ModuleActivationStatus.NotActivated;
                        break;
                    }
                    if (IsSelfServed()) 
                    {
                        ActivationStatus = User.ModuleActivationStatus.Waiting;
                        break;
                    }

                    ActivationStatus = User.ModuleActivationStatus.Error;
                    break;
                }
                else
                {
                    // Checks run in this order: an entry for this device gives Activated and sets
                    // Activation; an entry for another non-zero client gives ErrorOtherClient;
                    // then MaxUsage is checked. Example: MaxUsage 2 and two entries for other
                    // devices of the same client gives NotAvailable.
                    if (Activations.Any(a => a.DeviceId == device.DeviceId))
                    {
                        Activation = Activations.First(a => a.DeviceId == device.DeviceId);
                        ActivationStatus = User.ModuleActivationStatus.Activated;
                    }
                    else if (Activations.Any(a => a.ClientId != 0 && a.ClientId != device.ClientId))
                    {
                        ActivationStatus = User.ModuleActivationStatus.ErrorOtherClient;
                    }
                    else if (Activations.Count >= MaxUsage)
                    {
                        ActivationStatus = User.ModuleActivationStatus.NotAvailable;
                    }
                    else
                    {
                        // Unlike the branch with no activations, this check does not require the
                        // other licence to be unexpired.
                        if (withSameArticleNo.Any(m => m.QvArticleNo.Equals(this.QvArticleNo) && m.IsActive()))
                        {
                            //fanns en aktiv ex
                            ActivationStatus = User.ModuleActivationStatus.Available;
                            break;
                        }
                        ActivationStatus = User.ModuleActivationStatus.NotActivated;
                    }
                }
                break;
            }
        }

        public bool IsMayActivateNotExpired()
        {
            return IsInOrder() && !IsExpired() && !IsLocked() && IsNotActivated();
        }


        public bool IsActive()
        {
            return ActivationStatus == User.ModuleActivationStatus.Activated;
        }

        public bool IsNotActivated()
        {
            return ActivationStatus == User.ModuleActivationStatus.NotActivated;
        }

        public bool IsServerOrWorkstationOrOP()
        {
            return QvArticleNo == uAF._QvArticleNoOpsUserCalc
                || QvArticleNo == uAF._QvArticleNoOpsUserIncCal;
        }

        public bool IsExpired()
        {
            // Any date before year 2000, including the default from Expires, counts as never
            // expiring.
            if (Expires.Year < 2000) { return false; }
            return (Expires - DateTime.Now).TotalDays < 0;
        }
        public bool IsPerpetual()
        {
            return Expires.Year < 2000;
        }

        public bool IsEvents() 
        {
            return this.QvArticleNo == uAF._QvArticleNoOpsUserIncCal || this.QvArticleNo == uAF._QvArticleNoOpsUserFull || this.QvArticleNo == uAF._QvArticleNoOpsUserEvent;
        }
		
        public bool IsInOrder()
        {
            // Matches uAF.InOrder, the literal "O", or the two article numbers tested by
            // IsServerOrWorkstationOrOP.
            return this.OrderStatus == uAF.InOrder || this.OrderStatus == "O" || IsServerOrWorkstationOrOP();
        }
        
        public bool IsSelfServed()
        {
            return OrderStatus == uAF.SelfServed ;
        }

        /// <summary>
        /// An active licence that runs for a time and has not run out.
        /// </summary>
        public bool IsSubscribed()
        {
            return IsActive() && !IsPerpetual() && !IsExpired();
        }

        /// <summary>
        /// No paid licence: none, one not active here, one run out, or a free article.
        /// </summary>
        public bool IsFreeUser()
        {
            return string.IsNullOrEmpty(QvArticleNo) || !IsActive() || IsExpired() || uAF.Ya0(QvArticleNo);
        }

        /// <summary>
        /// The activation of a device has been returned (a return entry, Status 6, waits to be purged).
        /// </summary>
        public bool IsSignedOff()
        {
            return Activations.Any(a => a.Status == 6);
        }

        /// <summary>
        /// This device's activation may be returned: there is one, it is not returned yet, and the
        /// licence is not the device's own demo.
        /// </summary>
        public bool IsOfflineSignOffAvailable()
        {
            return Activation != null && !IsSignedOff() && !uV5();
        }

        /// <summary>
        /// The device's own demo licence (VJM), which is dated from the device record and is never moved.
        /// </summary>
        public bool uV5()
        {
            return QvArticleNo == new VJM().QvArticleNo;
        }

        /// <summary>
        /// The activation added last, such as the return entry that ReturnActivation adds.
        /// </summary>
        public DeviceModule q6y()
        {
            return Activations.LastOrDefault();
        }

        public bool oVh()
        {
            return activationsChanged;
        }

        public bool IsLocked()
        {
            return Locked != 0;
        }

        public bool CanOrderActivatedOrExpired()
        {
            // && binds tighter than ||, so a reference object (IsRef) qualifies on its own.
            return IsRef || IsInOrder() && !IsLocked() && IsActive() && !IsExpired() ;
        }

        public bool CanOrderActivated()
        {
            return IsRef || IsInOrder() && !IsLocked() && IsActive() ;
        }

        public double DaysLeft
        {
            get 
            {
                // Math.Round returns whole days, and banker's rounding sends 0.5 to 0. Example:
                // 12.6 days left gives 13, and anything at or below 0 gives 0.
                var y = Math.Round((Expires - DateTime.Now).TotalDays);
                if (y <= 0) { return 0; }
                return y;
            }

        }

        public string DaysLeftString
        {
            get
            {
                if (IsPerpetual()) { return string.Empty; }
                var daysLeft = DaysLeft;
                // Example: 1.4 days left rounds to 1 and shows the tomorrow text, 13 shows the
                // days-left text, and 45 shows the expiry date.
                if (daysLeft == 0) { return AppResources.ExpireExpired; }
                if (daysLeft < 1) { return AppResources.TextToday; }
                if (daysLeft < 2) { return AppResources.TextTomorrow; }
                if (daysLeft < 30) { return string.Format(AppResources.ExpireDaysLeft, (int)daysLeft); }
                return string.Format(AppResources.ExpireValidUntil, Expires.ToString("d"));
            }
        }

        public override string ToString()
        {
            return QvArticleNo + "," + Name + "," + MaxUsage.ToString();
        }

        public string ToIdentString()
        {
            //typ en Eq, men där vi även gör våran egna speciella minimala "lag"
            return QvArticleNo + "," + Serial + "," + Name;
        }

        /// <summary>
        /// Detta objekt kommer inte att sparas *för de här har bara med interaktionen med install att göra liksom.
        /// </summary>
        [JsonIgnore]
        public  bool IsRef { get;  set; }

        public static W7r CreateRef()
        {
            return new W7r() { IsRef = true} ; 
        }

        public W7r Copy()
        {
            // A shallow copy: the copy shares the Activations list and the Activation object with
            // the original.
            return this.MemberwiseClone() as W7r;
        }

        /// <summary>
        /// Explicit implementation, so it is used through IEquatable&lt;W7r&gt;, for example by
        /// EqualityComparer&lt;W7r&gt;.Default. Two licences are equal when their article numbers
        /// match, even if their serials differ.
        /// </summary>
        bool IEquatable<W7r>.Equals(W7r other)
        {
            if (other == null) return false;
            if (ReferenceEquals(this, other)) return true;
            return string.Equals(QvArticleNo, other.QvArticleNo); 
        }

        public override int GetHashCode()
        {
            if (string.IsNullOrEmpty(this.QvArticleNo)) { return 0; }
            // Hashes only the first six characters, so equal article numbers hash alike. Numbers
            // sharing those six characters collide but remain unequal.
            if (this.QvArticleNo.Length >= 6) { return this.QvArticleNo.Substring(0, 6).GetHashCode(); }
            return this.QvArticleNo.GetHashCode(); 
        }
    }
}

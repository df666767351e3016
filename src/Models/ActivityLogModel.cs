/*
 * Wraps one ActivityLog entity so a bound view can show and edit it, and adds a risk score and
 * colour worked out from it. Each settable property reads and writes the wrapped Entity directly
 * and then raises a change notification under its own name. The entity therefore always holds what
 * the view last set, and no separate copy is kept. RiskScore turns the Action text into a number,
 * and RiskColor turns that number into one of three colour strings.
 */
using SchoolUI.Data.Entities;
using System;

namespace SchoolUI.Models
{
    /// <summary>
    /// ObservableObject supplies OnPropertyChanged, which each setter calls so that bindings
    /// refresh.
    /// </summary>
    public class ActivityLogModel : CommunityToolkit.Mvvm.ComponentModel.ObservableObject
    {
        // The original EF entity
        public ActivityLog Entity { get; }
        /// <summary>
        /// The entity is kept by reference and every property dereferences it, so it must not be
        /// null; edits made through this wrapper land on that same object.
        /// </summary>
        public ActivityLogModel(ActivityLog entity)
        {
            Entity = entity;
        }
        // ✅ Primary Key
        public int Id => Entity.Id;
        // ── Who performed the action ──────────────────────
        public int? UserId
        {
            get => Entity.UserId;
            set
            {
                Entity.UserId = value;
                // Raised on every assignment, even when the value is unchanged, because no
                // comparison is made first; the parameterless call takes the property name from
                // the caller.
                OnPropertyChanged();
            }
        }
        public string? Action
        {
            get => Entity.Action;
            set
            {
                Entity.Action = value;
                OnPropertyChanged();
            }
        }
             // ── Who the action was about ──────────────────────
            public string? PersonNames
        {
            get => Entity.PersonNames;
            set
            {
                Entity.PersonNames = value;
                OnPropertyChanged();
            }
        }

        public string? PersonPost
        {
            get => Entity.PersonPost;
            set
            {
                Entity.PersonPost = value;
                OnPropertyChanged();
            }
        }

        // ── What changed ──────────────────────────────────
        public string? ModelName
        {
            get => Entity.ModelName;
            set
            {
                Entity.ModelName = value;
                OnPropertyChanged();
            }
        }

        public string? ObjectId
        {
            get => Entity.ObjectId;
            set
            {
                Entity.ObjectId = value;
                OnPropertyChanged();
            }
        }

        public string? ObjectRepr
        {
            get => Entity.ObjectRepr;
            set
            {
                Entity.ObjectRepr = value;
                OnPropertyChanged();
            }
        }

        public string? Description
        {
            get => Entity.Description;
            set
            {
                Entity.Description = value;
                OnPropertyChanged();
            }
        }

        // ── Network ───────────────────────────────────────
        public string? IpAddress
        {
            get => Entity.IpAddress;
            set
            {
                Entity.IpAddress = value;
                OnPropertyChanged();
            }
        }

        public string? ExtraData
        {
            get => Entity.ExtraData;
            set
            {
                Entity.ExtraData = value;
                OnPropertyChanged();
            }
        }

        // ── Timestamps ────────────────────────────────────
        public DateTime? CreatedAt
        {
            get => Entity.CreatedAt;
            set
            {
                Entity.CreatedAt = value;
                OnPropertyChanged();
            }
        }

        public DateTime? UpdatedAt
        {
            get => Entity.UpdatedAt;
            set
            {
                Entity.UpdatedAt = value;
                OnPropertyChanged();
            }
        }
        #region Risk Score (computed — not in table)
        public int RiskScore
        {
            // Exact, case-sensitive match on Action: for example "FAILED_LOGIN" gives 80, while
            // "failed_login", null or any other text falls to the default 30. Setting Action
            // notifies only Action, so bindings to this value and to RiskColor are not told that
            // it changed.
            get => Action switch
            {
                "FAILED_LOGIN" => 80,
                "DELETED" => 90,
                "LOGGED_IN" => 10,
                _ => 30
            };
        }

        public string RiskColor
        {
            // Each band is an inclusive upper limit checked in order: 10 and 30 fall in the first
            // band (up to 40), 41 to 70 in the second, and 80 and 90 in the last.
            get => RiskScore switch
            {
                <= 40 => "#22C55E",
                <= 70 => "#F59E0B",
                _ => "#EF4444"
            };
        }
        #endregion
    }
}

/*
 * A bindable record of one property change on a device, holding the old and new values as text and
 * whether the row is selected. Each setter stores the value and raises change notification through
 * NotifyBase only when the value differs from the one already held. Diffs computes a line-level
 * comparison of OriginalValue against NewValue on first read and keeps that result.
 */
using System;
using System.Collections.Generic;
using Alrora.Core;

namespace Alrora.Share
{
    /// <summary>
    /// 变更跟踪明细
    /// </summary>
    public class ChangeTrackingDetail : NotifyBase
    {
        /// <summary>
        /// 设备Key
        /// </summary>
        private Guid deviceKey;

        /// <summary>
        /// 属性名称
        /// </summary>
        private string propertyName;

        /// <summary>
        /// 原始值
        /// </summary>
        private string originalValue;

        /// <summary>
        /// 新的值
        /// </summary>
        private string newValue;

        /// <summary>
        /// 差异化明细
        /// </summary>
        private List<Diff> diffs;

        /// <summary>
        /// 是否已选择
        /// </summary>
        private bool isSelected;
        
        /// <summary>
        /// 设备Key
        /// </summary>
        public Guid DeviceKey
        {
            get
            {
                return this.deviceKey;
            }

            set
            {
                if (this.deviceKey != value)
                {
                    this.deviceKey = value;
                    this.RaisePropertyChanged("DeviceKey");
                }
            }
        }

        /// <summary>
        /// 属性名称
        /// </summary>
        public string PropertyName
        {
            get
            {
                return this.propertyName;
            }

            set
            {
                if (this.propertyName != value)
                {
                    // Leading dots are stripped, so ".Config.Name" is stored as "Config.Name". The
                    // inequality check compares the untrimmed value, so setting ".A" while "A" is
                    // stored still assigns and raises the event.
                    this.propertyName = value.TrimStart('.');
                    this.RaisePropertyChanged("PropertyName");
                }
            }
        }

        /// <summary>
        /// 原始值
        /// </summary>
        public string OriginalValue
        {
            get
            {
                return this.originalValue;
            }

            set
            {
                if (this.originalValue != value)
                {
                    this.originalValue = value;
                    this.RaisePropertyChanged("OriginalValue");
                }
            }
        }

        /// <summary>
        /// 新的值
        /// </summary>
        public string NewValue
        {
            get
            {
                // A null value reads as an empty string, so the diff in Diffs always receives a
                // string for the new side.
                return this.newValue ?? string.Empty;
            }

            set
            {
                if (this.newValue != value)
                {
                    this.newValue = value;
                    this.RaisePropertyChanged("NewValue");
                }
            }
        }

        /// <summary>
        /// 比较的结果集
        /// </summary>
        public List<Diff> Diffs
        {
            get
            {
                // Computed once and cached; the setters never clear it, so values changed after
                // the first read are not reflected in the diff.
                if (this.diffs == null)
                {
                    diff_match_patch diff = new diff_match_patch();
                    // Reads NewValue through the property, so a null new value is compared as
                    // empty text.
                    this.diffs = diff.diff_lineMode(this.OriginalValue, this.NewValue);
                }

                return this.diffs;
            }
        }

        /// <summary>
        /// 是否已选择
        /// </summary>
        public bool IsSelected
        {
            get
            {
                return this.isSelected;
            }

            set
            {
                var old = this.isSelected;
                if (old != value)
                {
                    this.isSelected = value;
                    this.RaisePropertyChanged("IsSelected");
                }
            }
        }
    }
}

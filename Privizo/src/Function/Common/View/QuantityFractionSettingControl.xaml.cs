/*
 * A narrower counterpart of FractionSettingControl, with one choice list drawn from
 * HasuuSuuryoMarumeType, its chosen value and a position number, plus a header and an enabling
 * flag. All of these are dependency properties for a host to bind. The choice list defaults to
 * every enum value, built once and shared by all instances, and every chosen value binds two-way
 * by default so that selections flow back to the host's source.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Privizo.Common;
namespace Privizo.Function.Common.View
{
    public partial class QuantityFractionSettingControl : UserControl
    {
        /// <summary>
        /// Must be declared above MarumeTypeListProperty, because static initializers run in
        /// textual order and a later declaration would leave the registered default null.
        /// </summary>
        private static readonly IEnumerable<HasuuSuuryoMarumeType> DefaultMarumeTypeList =
            Enum.GetValues(typeof(HasuuSuuryoMarumeType)).Cast<HasuuSuuryoMarumeType>().ToArray();
        public QuantityFractionSettingControl()
        {
            this.InitializeComponent();
        }
        public object Header
        {
            get { return this.GetValue(HeaderProperty); }
            set { this.SetValue(HeaderProperty, value); }
        }
        public static readonly DependencyProperty HeaderProperty =
            DependencyProperty.Register("Header", typeof(object), typeof(QuantityFractionSettingControl),
                new FrameworkPropertyMetadata(default(object), FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
        public int MarumeRoundPosition
        {
            get { return (int)this.GetValue(MarumeRoundPositionProperty); }
            set { this.SetValue(MarumeRoundPositionProperty, value); }
        }
        /// <summary>
        /// Defaults to 0 and is stored without any range check.
        /// </summary>
        public static readonly DependencyProperty MarumeRoundPositionProperty =
            DependencyProperty.Register("MarumeRoundPosition", typeof(int), typeof(QuantityFractionSettingControl),
                new FrameworkPropertyMetadata(default(int), FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
        public IEnumerable<HasuuSuuryoMarumeType> MarumeTypeList
        {
            get { return (IEnumerable<HasuuSuuryoMarumeType>)this.GetValue(MarumeTypeListProperty); }
            set { this.SetValue(MarumeTypeListProperty, value); }
        }
        /// <summary>
        /// Registered without BindsTwoWayByDefault, so this list flows from the host to the control
        /// only, unless a binding sets a mode.
        /// </summary>
        public static readonly DependencyProperty MarumeTypeListProperty =
            DependencyProperty.Register("MarumeTypeList", typeof(IEnumerable<HasuuSuuryoMarumeType>), typeof(QuantityFractionSettingControl),
                new PropertyMetadata(DefaultMarumeTypeList));
        public HasuuSuuryoMarumeType MarumeRoundType
        {
            get { return (HasuuSuuryoMarumeType)this.GetValue(MarumeRoundTypeProperty); }
            set { this.SetValue(MarumeRoundTypeProperty, value); }
        }
        /// <summary>
        /// A control with no binding reports NONE here.
        /// </summary>
        public static readonly DependencyProperty MarumeRoundTypeProperty =
            DependencyProperty.Register("MarumeRoundType", typeof(HasuuSuuryoMarumeType), typeof(QuantityFractionSettingControl),
                new FrameworkPropertyMetadata(HasuuSuuryoMarumeType.NONE, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
        public bool IsEnableSettings
        {
            get { return (bool)this.GetValue(IsEnableSettingsProperty); }
            set { this.SetValue(IsEnableSettingsProperty, value); }
        }
        /// <summary>
        /// Starts true, so the panel is enabled until a host binds the flag to false.
        /// </summary>
        public static readonly DependencyProperty IsEnableSettingsProperty =
            DependencyProperty.Register("IsEnableSettings", typeof(bool), typeof(QuantityFractionSettingControl),
                new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
    }
}

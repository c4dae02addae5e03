/*
 * Holds the rounding choices for one calculated amount as dependency properties that a host view
 * binds to. Two sequences supply the selectable options, and the other properties hold the chosen
 * values and the enabling flags. Every chosen value binds two-way by default, so a host binding
 * written without a mode still writes the user's selection back to its source. Both option
 * sequences default to every value of their enum, built once and shared by all instances, and a
 * host can bind a narrower sequence to limit the choices.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Privizo.Common;
namespace Privizo.Function.Common.View
{
    public partial class FractionSettingControl : UserControl
    {
        /// <summary>
        /// ToArray builds the sequence once, so it is not enumerated again each time it is read.
        /// This field must stay above EndomeTypeListProperty, because static initializers run in
        /// textual order and the registration would otherwise capture null as its default.
        /// </summary>
        private static readonly IEnumerable<HasuuEndomeType> DefaultEndomeTypeList =
            Enum.GetValues(typeof(HasuuEndomeType)).Cast<HasuuEndomeType>().ToArray();
        /// <summary>
        /// The same ordering rule applies here: this field must be initialized before
        /// MarumeTypeListProperty is registered.
        /// </summary>
        private static readonly IEnumerable<HasuuMarumeType> DefaultMarumeTypeList =
            Enum.GetValues(typeof(HasuuMarumeType)).Cast<HasuuMarumeType>().ToArray();
        public FractionSettingControl()
        {
            this.InitializeComponent();
        }
        /// <summary>
        /// Typed as object, so a host can pass plain text or any other content.
        /// </summary>
        public object Header
        {
            // XAML bindings call GetValue and SetValue directly and skip these wrappers, so any
            // logic added to a getter or setter would not run for bound values.
            get { return this.GetValue(HeaderProperty); }
            set { this.SetValue(HeaderProperty, value); }
        }
        /// <summary>
        /// The registered name must match the CLR property name, or bindings written against Header
        /// will not resolve.
        /// </summary>
        public static readonly DependencyProperty HeaderProperty =
            DependencyProperty.Register("Header", typeof(object), typeof(FractionSettingControl),
                new FrameworkPropertyMetadata(default(object), FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
        public bool IsEnableEndome
        {
            get { return (bool)this.GetValue(IsEnableEndomeProperty); }
            set { this.SetValue(IsEnableEndomeProperty, value); }
        }
        public static readonly DependencyProperty IsEnableEndomeProperty =
            DependencyProperty.Register("IsEnableEndome", typeof(bool), typeof(FractionSettingControl),
                new FrameworkPropertyMetadata(default(bool), FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
        public IEnumerable<HasuuEndomeType> EndomeTypeList
        {
            get { return (IEnumerable<HasuuEndomeType>)this.GetValue(EndomeTypeListProperty); }
            set { this.SetValue(EndomeTypeListProperty, value); }
        }
        /// <summary>
        /// Unlike the selection properties, this uses plain PropertyMetadata, so it binds one-way
        /// unless the host sets a mode. The one default array is shared by every control that does
        /// not override it.
        /// </summary>
        public static readonly DependencyProperty EndomeTypeListProperty =
            DependencyProperty.Register("EndomeTypeList", typeof(IEnumerable<HasuuEndomeType>), typeof(FractionSettingControl),
                new PropertyMetadata(DefaultEndomeTypeList));
        public HasuuEndomeType EndomeRoundPosition
        {
            // The cast cannot fail, because the property is registered with this type and SetValue
            // rejects values of any other type.
            get { return (HasuuEndomeType)this.GetValue(EndomeRoundPositionProperty); }
            set { this.SetValue(EndomeRoundPositionProperty, value); }
        }
        /// <summary>
        /// Starts at ICHIEN rather than the enum's zero value, so a control with no binding reports
        /// that position.
        /// </summary>
        public static readonly DependencyProperty EndomeRoundPositionProperty =
            DependencyProperty.Register("EndomeRoundPosition", typeof(HasuuEndomeType), typeof(FractionSettingControl),
                new FrameworkPropertyMetadata(HasuuEndomeType.ICHIEN, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
        public IEnumerable<HasuuMarumeType> MarumeTypeList
        {
            get { return (IEnumerable<HasuuMarumeType>)this.GetValue(MarumeTypeListProperty); }
            set { this.SetValue(MarumeTypeListProperty, value); }
        }
        public static readonly DependencyProperty MarumeTypeListProperty =
            DependencyProperty.Register("MarumeTypeList", typeof(IEnumerable<HasuuMarumeType>), typeof(FractionSettingControl),
                new PropertyMetadata(DefaultMarumeTypeList));
        public HasuuMarumeType EndomeRoundType
        {
            get { return (HasuuMarumeType)this.GetValue(EndomeRoundTypeProperty); }
            set { this.SetValue(EndomeRoundTypeProperty, value); }
        }
        /// <summary>
        /// NONE is the starting value of every HasuuMarumeType selection on this control.
        /// </summary>
        public static readonly DependencyProperty EndomeRoundTypeProperty =
            DependencyProperty.Register("EndomeRoundType", typeof(HasuuMarumeType), typeof(FractionSettingControl),
                new FrameworkPropertyMetadata(HasuuMarumeType.NONE, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
        public bool IsEnableYuukouketa
        {
            get { return (bool)this.GetValue(IsEnableYuukouketaProperty); }
            set { this.SetValue(IsEnableYuukouketaProperty, value); }
        }
        public static readonly DependencyProperty IsEnableYuukouketaProperty =
            DependencyProperty.Register("IsEnableYuukouketa", typeof(bool), typeof(FractionSettingControl),
                new FrameworkPropertyMetadata(default(bool), FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
        public int YuukouketaRoundPosition
        {
            get { return (int)this.GetValue(YuukouketaRoundPositionProperty); }
            set { this.SetValue(YuukouketaRoundPositionProperty, value); }
        }
        /// <summary>
        /// The int default is 0, and no range is enforced here, so any bound integer is stored
        /// unchanged.
        /// </summary>
        public static readonly DependencyProperty YuukouketaRoundPositionProperty =
            DependencyProperty.Register("YuukouketaRoundPosition", typeof(int), typeof(FractionSettingControl),
                new FrameworkPropertyMetadata(default(int), FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
        public HasuuMarumeType YuukouketaRoundType
        {
            get { return (HasuuMarumeType)this.GetValue(YuukouketaRoundTypeProperty); }
            set { this.SetValue(YuukouketaRoundTypeProperty, value); }
        }
        public static readonly DependencyProperty YuukouketaRoundTypeProperty =
            DependencyProperty.Register("YuukouketaRoundType", typeof(HasuuMarumeType), typeof(FractionSettingControl),
                new FrameworkPropertyMetadata(HasuuMarumeType.NONE, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
        public int MarumeRoundPosition
        {
            get { return (int)this.GetValue(MarumeRoundPositionProperty); }
            set { this.SetValue(MarumeRoundPositionProperty, value); }
        }
        /// <summary>
        /// Like YuukouketaRoundPosition, this defaults to 0 with no range check.
        /// </summary>
        public static readonly DependencyProperty MarumeRoundPositionProperty =
            DependencyProperty.Register("MarumeRoundPosition", typeof(int), typeof(FractionSettingControl),
                new FrameworkPropertyMetadata(default(int), FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
        public HasuuMarumeType MarumeRoundType
        {
            get { return (HasuuMarumeType)this.GetValue(MarumeRoundTypeProperty); }
            set { this.SetValue(MarumeRoundTypeProperty, value); }
        }
        public static readonly DependencyProperty MarumeRoundTypeProperty =
            DependencyProperty.Register("MarumeRoundType", typeof(HasuuMarumeType), typeof(FractionSettingControl),
                new FrameworkPropertyMetadata(HasuuMarumeType.NONE, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
        public bool IsEnableSettings
        {
            get { return (bool)this.GetValue(IsEnableSettingsProperty); }
            set { this.SetValue(IsEnableSettingsProperty, value); }
        }
        /// <summary>
        /// This is the only boolean here that defaults to true, so the panel stays enabled until a
        /// host binds it to false.
        /// </summary>
        public static readonly DependencyProperty IsEnableSettingsProperty =
            DependencyProperty.Register("IsEnableSettings", typeof(bool), typeof(FractionSettingControl),
                new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
    }
}

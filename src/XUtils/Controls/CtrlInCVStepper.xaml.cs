/*
 * Wraps a Stepper with a caption label and a bracketed value readout, and exposes bindable
 * properties that pass range, step and caption into the inner controls as they change. How the
 * value is shown and reported depends on ValueType. In Value mode the stepper position is the
 * value. In Index mode the position is an index whose list element is shown. In Array mode the
 * position is also an index, but Value carries the list element. Clicks flow from
 * OnStepperValueChanged into Value, whose propertyChanging callback syncs the stepper and redraws
 * the readout, and then the public ValueChanged event is raised.
 */
using System.Collections.Generic;

namespace XUtils.Controls;

public partial class CtrlInCVStepper : ContentView
{
	/// <summary>
	/// Text goes straight into the caption label inside propertyChanging, so the label changes
	/// before the property stores the new string.
	/// </summary>
	public static readonly BindableProperty TextProperty =
	   BindableProperty.Create(nameof(Text), typeof(string),
									typeof(CtrlInCVStepper), string.Empty,
									defaultBindingMode: BindingMode.TwoWay, null,
									propertyChanging: (bindable, oldValue, newValue) =>
									{
										CtrlInCVStepper ctrl = (CtrlInCVStepper)bindable;
										ctrl.labelLocal.Text = (string)newValue;
									});

	public static readonly BindableProperty ValueTextProperty =
	   BindableProperty.Create(nameof(ValueText), typeof(string),
									typeof(CtrlInCVStepper), string.Empty,
									defaultBindingMode: BindingMode.TwoWay, null, null);

	/// <summary>
	/// Min and Max first pull the stepper's current value inside the new bound, then move the bound
	/// itself; e.g. value 3 and new Min 5 set the stepper to 5, then its Minimum to 5.
	/// </summary>
	public static readonly BindableProperty MinProperty =
	   BindableProperty.Create(nameof(Min), typeof(double),
									typeof(CtrlInCVStepper), 0.0,
									defaultBindingMode: BindingMode.TwoWay, null,
									propertyChanging: (bindable, oldValue, newValue) =>
									{
										CtrlInCVStepper ctrl = (CtrlInCVStepper)bindable;
										if (ctrl.stepperLocal.Value < (double)newValue) ctrl.stepperLocal.Value = (double)newValue;
										ctrl.stepperLocal.Minimum = (double)newValue;
									});

	public static readonly BindableProperty MaxProperty =
	   BindableProperty.Create(nameof(Max), typeof(double),
									typeof(CtrlInCVStepper), 100.0,
									defaultBindingMode: BindingMode.TwoWay, null,
									propertyChanging: (bindable, oldValue, newValue) =>
									{
										CtrlInCVStepper ctrl = (CtrlInCVStepper)bindable;
										if (ctrl.stepperLocal.Value > (double)newValue) ctrl.stepperLocal.Value = (double)newValue;
										ctrl.stepperLocal.Maximum = (double)newValue;
									});

	public static readonly BindableProperty StepProperty =
	   BindableProperty.Create(nameof(Step), typeof(double),
									typeof(CtrlInCVStepper), 1.0,
									defaultBindingMode: BindingMode.TwoWay, null,
									propertyChanging: (bindable, oldValue, newValue) =>
									{
										CtrlInCVStepper ctrl = (CtrlInCVStepper)bindable;
										ctrl.stepperLocal.Increment = (double)newValue;
									});

	/// <summary>
	/// DecPlaces and RightZeroes are read only when the readout is built, so changing either alone
	/// does not redraw it; the next Value change does.
	/// </summary>
	public static readonly BindableProperty DecPlacesProperty =
	   BindableProperty.Create(nameof(DecPlaces), typeof(int),
									typeof(CtrlInCVStepper), 0,
									defaultBindingMode: BindingMode.TwoWay, null, null);

	public static readonly BindableProperty RightZeroesProperty =
	   BindableProperty.Create(nameof(RightZeroes), typeof(bool),
									typeof(CtrlInCVStepper), true,
									defaultBindingMode: BindingMode.TwoWay, null, null);

	/// <summary>
	/// Value: the stepper position is the value; Index: the position is an index and Value is that
	/// index; Array: the position is an index and Value is the list element there.
	/// </summary>
	public enum EnType { Value, Index, Array }

	public static readonly BindableProperty ValueTypeProperty =
	   BindableProperty.Create(nameof(ValueType), typeof(EnType),
									typeof(CtrlInCVStepper), EnType.Value,
									defaultBindingMode: BindingMode.TwoWay, null, null);

	/// <summary>
	/// By default Value flows out to the binding source. Its propertyChanging callback pushes an
	/// incoming value back into the stepper and then redraws the readout, which is how clicks reach
	/// the display after OnStepperValueChanged assigns Value.
	/// </summary>
	public static readonly BindableProperty ValueProperty =
	   BindableProperty.Create(nameof(Value), typeof(double),
									typeof(CtrlInCVStepper), -1.0,
									defaultBindingMode: BindingMode.OneWayToSource, null,
									propertyChanging: (bindable, oldValue, newValue) =>
									{
										CtrlInCVStepper ctrl = (CtrlInCVStepper)bindable;
										switch (ctrl.ValueType)
										{
											case EnType.Value:
											case EnType.Index:
												// A value outside the stepper's range is clamped to
												// the nearest bound before it is written to the
												// stepper.
												if ((double)newValue < ctrl.stepperLocal.Minimum)
													ctrl.stepperLocal.Value = ctrl.stepperLocal.Minimum;
												else if ((double)newValue > ctrl.stepperLocal.Maximum)
													ctrl.stepperLocal.Value = ctrl.stepperLocal.Maximum;
												else ctrl.stepperLocal.Value = (double)newValue;
												break;
											case EnType.Array:
												int i;
												if (ctrl.Values is List<int> || ctrl.Values is List<double>)
												{
													// Searches from the last element down for one equal
													// to the new value; int lists are compared against
													// the value truncated to int. The loop leaves i at
													// the matching index, or at -1 when nothing matches;
													// e.g. Values [10, 20, 30] and Value 20 give i = 1.
													for (i = ( ctrl.Values is List<int> ? ((List<int>)ctrl.Values).Count : ((List<double>)ctrl.Values).Count ) - 1; i >= 0; i--)
														if ((ctrl.Values is List<int> && (int)(double)newValue == ((List<int>)ctrl.Values)[i]) ||
															(ctrl.Values is List<double> && (double)newValue == ((List<double>)ctrl.Values)[i])) break;
													// The stepper's position becomes the found index;
													// the check skips the write when it already sits
													// there.
													if (ctrl.stepperLocal.Value != i) ctrl.stepperLocal.Value = i;
												}
												break;
										}
										ctrl.ShowValue();
									},
									defaultValueCreator: (bindable) =>
									{
										// Runs when Value's default is first needed. In Array mode
										// it treats the stepper's current position as an element
										// to look up and moves the stepper to that element's
										// index; in every mode it returns the stepper position
										// rather than a list element.
										CtrlInCVStepper ctrl = (CtrlInCVStepper)bindable;
										switch (ctrl.ValueType)
										{
											case EnType.Array:
												int i;
												if (ctrl.Values is List<int> || ctrl.Values is List<double>)
												{
													for (i = ( ctrl.Values is List<int> ? ((List<int>)ctrl.Values).Count : ((List<double>)ctrl.Values).Count ) - 1; i >= 0; i--)
														if ((ctrl.Values is List<int> && (int)ctrl.stepperLocal.Value == ((List<int>)ctrl.Values)[i]) ||
															(ctrl.Values is List<double> && (double)ctrl.stepperLocal.Value == ((List<double>)ctrl.Values)[i])) break;
													if (ctrl.stepperLocal.Value != i) ctrl.stepperLocal.Value = i;
												}
												break;
										}
										ctrl.ShowValue();
										return ctrl.stepperLocal.Value;
									});

	/// <summary>
	/// Values is typed object; only List&lt;int&gt; and List&lt;double&gt; are recognised anywhere
	/// in the control.
	/// </summary>
	public static readonly BindableProperty ValuesProperty =
	   BindableProperty.Create(nameof(Values), typeof(object),
									typeof(CtrlInCVStepper), null,
									defaultBindingMode: BindingMode.TwoWay, null,
									propertyChanging: (bindable, oldValue, newValue) =>
									{
										CtrlInCVStepper ctrl = (CtrlInCVStepper)bindable;
										// The stepper's upper bound becomes the list's last index,
										// e.g. a five-element list gives Maximum 4; Minimum is
										// left as Min set it.
										if (newValue is List<int>) ctrl.stepperLocal.Maximum = ((List<int>)newValue).Count - 1;
										if (newValue is List<double>) ctrl.stepperLocal.Maximum = ((List<double>)newValue).Count - 1;
									});


	public string Text { get { return (string)GetValue(TextProperty); } set { SetValue(TextProperty, value); } }

	public string ValueText { get { return (string)GetValue(ValueTextProperty); } set { SetValue(ValueTextProperty, value); } }

	public double Min { get { return (double)GetValue(MinProperty); } set { SetValue(MinProperty, value); } }

	public double Max { get { return (double)GetValue(MaxProperty); } set { SetValue(MaxProperty, value); } }

	public double Step { get { return (double)GetValue(StepProperty); } set { SetValue(StepProperty, value); } }

	public int DecPlaces { get { return (int)GetValue(DecPlacesProperty); } set { SetValue(DecPlacesProperty, value); } }

	public bool RightZeroes { get { return (bool)GetValue(RightZeroesProperty); } set { SetValue(RightZeroesProperty, value); } }

	public EnType ValueType { get { return (EnType)GetValue(ValueTypeProperty); } set { SetValue(ValueTypeProperty, value); } }

	public double Value { get { return (double)GetValue(ValueProperty); } set { SetValue(ValueProperty, value); } }

	public object Values { get { return GetValue(ValuesProperty); } set { SetValue(ValuesProperty, value); } }

	/// <summary>
	/// Raised after each stepper change with null event args, so handlers read Value from the
	/// control.
	/// </summary>
	public event EventHandler ValueChanged;


	public CtrlInCVStepper()
	{
		InitializeComponent();
	}

	/// <summary>
	/// In Value and Index modes the stepper position is copied to Value. In Array mode it is
	/// truncated to an int index, written back to the stepper within its bounds, and the element at
	/// that index becomes Value.
	/// </summary>
	void OnStepperValueChanged(object sender, ValueChangedEventArgs e)
	{
		switch (ValueType)
		{
			case EnType.Value:
			case EnType.Index:
				Value = ((Stepper)sender).Value;
				break;
			case EnType.Array:
				// Truncation drops any fractional position a non-integer Step could produce, e.g.
				// 2.5 becomes index 2.
				int i = (int)( (Stepper)sender ).Value;
				if (i < stepperLocal.Minimum) stepperLocal.Value = stepperLocal.Minimum;
				else if (i > stepperLocal.Maximum) stepperLocal.Value = stepperLocal.Maximum;
				else stepperLocal.Value = i;
				// When Values holds neither list type, Array mode leaves Value unchanged.
				if (Values is List<int>) Value = ((List<int>)Values)[i];
				if (Values is List<double>) Value = ((List<double>)Values)[i];
				break;
		}
		if (ValueChanged != null) ValueChanged(this, null);
	}

	/// <summary>
	/// Builds the bracketed readout from the stepper position rather than from Value, so Index and
	/// Array modes look the element up again by index.
	/// </summary>
	void ShowValue()
	{
		switch (ValueType)
		{
			case EnType.Value:
				// E.g. position 2.5, DecPlaces 2 and ValueText "kg" give "[2.50kg]".
				infoLocal.Text = $"[{stepperLocal.Value.ToString("F" + DecPlaces.ToString())}{ValueText}]";
				break;
			case EnType.Index:
			case EnType.Array:
				// Int elements are formatted with "D" and ignore DecPlaces and RightZeroes.
				if (Values is List<int>) infoLocal.Text = $"[{((List<int>)Values)[(int)stepperLocal.Value].ToString("D")}{ValueText}]";
				if (Values is List<double>)
				{
					string s = $"{((List<double>)Values)[(int)stepperLocal.Value].ToString("F" + DecPlaces.ToString())}";
					// Only decimal places are trimmed, before the ValueText suffix; both '.' and ','
					// because ToString follows the current culture's separator, e.g. "2.50" becomes
					// "2.5", "3.00" becomes "3" and "10" stays.
					if (!RightZeroes && DecPlaces > 0) s = s.TrimEnd('0').TrimEnd('.', ',');
					infoLocal.Text = $"[{s}{ValueText}]";
				}
				break;
		}
	}
}

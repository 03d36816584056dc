/*
 * Base view model that raises INotifyPropertyChanged through SetProperty. It also holds the colour
 * fields used by the main page: the bound button colours, their tmp staging copies and four status
 * colours, all starting white.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

using Xamarin.Forms;

namespace IXRAREX.ViewModels
{
	public class BaseViewModel : INotifyPropertyChanged
	{
		string title = string.Empty;
		public string Title
		{
			get => title;
			set => SetProperty(ref title, value);
		}

		/// <summary>
		/// Returns false and raises nothing when EqualityComparer&lt;T&gt;.Default finds the new
		/// value equal to the stored one. Otherwise it stores the value, runs onChanged, then
		/// notifies, so handlers already see the new value.
		/// </summary>
		protected bool SetProperty<T>(ref T backingStore, T value, [CallerMemberName] string propertyName = "", Action onChanged = null)
		{
			if (EqualityComparer<T>.Default.Equals(backingStore, value))
				return false;

			backingStore = value;
			onChanged?.Invoke();
			OnPropertyChanged(propertyName);

			return true;
		}

		public event PropertyChangedEventHandler PropertyChanged;

		protected void OnPropertyChanged([CallerMemberName] string propertyName = "")
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}

		#region background color properties
		protected Color buttFltrIsOn = Color.White;
		protected Color buttFltrIsOff = Color.White;
		protected Color buttFltrIsAuto = Color.White;
		protected Color buttHeatIsOn = Color.White;
		protected Color buttHeatIsOff = Color.White;
		protected Color buttHeatIsAuto = Color.White;
		protected Color buttPoolLightIsOn = Color.White;
		protected Color buttPoolLightIsOff = Color.White;
		protected Color buttGrdnLightIsOn = Color.White;
		protected Color buttGrdnLightIsOff = Color.White;

		// for time controles of buttons
		protected Color tmpButtFltrIsOn = Color.White;
		/// <summary>
		/// Staging copies let one read change a colour several times while the view gets a single
		/// final update.
		/// </summary>
		protected Color tmpButtFltrIsOff = Color.White;
		protected Color tmpButtFltrIsAuto = Color.White;
		protected Color tmpButtHeatIsOn = Color.White;
		protected Color tmpButtHeatIsOff = Color.White;
		protected Color tmpButtHeatIsAuto = Color.White;
		protected Color tmpButtPoolLightIsOn = Color.White;
		protected Color tmpButtPoolLightIsOff = Color.White;
		protected Color tmpButtGrdnLightIsOn = Color.White;
		protected Color tmpButtGrdnLightIsOff = Color.White;

		// statuses color
		protected Color statusFltr = Color.White;
		protected Color statusHeat = Color.White;
		protected Color statusPool = Color.White;
		protected Color statusGrdn = Color.White;

		#endregion background color properties


	}
}

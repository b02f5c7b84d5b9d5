using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;

namespace Bootstrapper
{
	public class ObservableCollectionAndItems<T> : ObservableCollection<T>
		where T : INotifyPropertyChanged
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="ObservableCollectionAndItems&lt;T&gt;"/> class.
		/// </summary>
		public ObservableCollectionAndItems()
		{
			base.CollectionChanged += CollectionChanged;
		}

		/// <summary>
		/// Collections the changed.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="System.Collections.Specialized.NotifyCollectionChangedEventArgs"/> instance containing the event data.</param>
		private void CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			if (e.NewItems != null)
			{
				foreach (T item in e.NewItems)
				{
					item.PropertyChanged += ItemPropertyChanged;
				}
			}

			if (e.OldItems != null)
			{
				foreach (T item in e.OldItems)
				{
					item.PropertyChanged -= ItemPropertyChanged;
				}
			}
		}

		/// <summary>
		/// Items the property changed.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="System.ComponentModel.PropertyChangedEventArgs"/> instance containing the event data.</param>
		private void ItemPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			var item = (T)sender;
			var index = this.IndexOf(item);
			this.OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Replace, item, item, index));
		}
	}
}

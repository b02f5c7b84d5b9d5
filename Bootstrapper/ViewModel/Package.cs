/*
 * Tracks one package's name and processing state, notifying listeners each time State is set; the
 * two flags below are derived from that state.
 */
namespace Bootstrapper.ViewModel
{
	public sealed class Package : ViewModelBase
	{
		internal string Id { get; set; }
		public string Name { get; set; }

		private PackageState _state;
		public PackageState State
		{
			get
			{
				return _state;
			}
			set
			{
				_state = value;
				RaisePropertyChanged(() => this.State);
			}
		}

		public bool Completed
		{
			get
			{
				return this.State == PackageState.Failed
					|| this.State == PackageState.Processed
					|| this.State == PackageState.Skipped;
			}
		}

		/// <summary>
		/// Failed counts as completed but not as succeeded, while Skipped counts as both.
		/// </summary>
		public bool Succeded
		{
			get
			{
				return this.State == PackageState.Processed
					|| this.State == PackageState.Skipped;
			}
		}
	}
}

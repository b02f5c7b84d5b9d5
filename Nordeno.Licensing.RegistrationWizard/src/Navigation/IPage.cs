namespace Nordeno.Licensing.RegistrationWizard.Navigation
{
	/// <summary>
	/// Page interface so we can do simple navigation.
	/// </summary>
	/// <remarks>
	/// The page is a source of a single visual panel which will not be subject to
	/// any windowing constraints.
	/// </remarks>
	interface IPage
	{
		/// <summary>
		/// Unique identifier for the page.
		/// </summary>
		string ID { get; }

		/// <summary>
		/// Called when making the page the current one.
		/// </summary>
		void OnEnter();

		/// <summary>
		/// Called when making the page the current one.
		/// </summary>
		/// <param name="source">The page were coming from, may be null.</param>
		void OnEnter(IPage source);

		/// <summary>
		/// Called when making the page the current one.
		/// </summary>
		/// <param name="source">The page were coming from, may be null.</param>
		/// <param name="state">State specific to the transition, include meaning caller-owned.</param>
		void OnEnter(IPage source, object state);

		/// <summary>
		/// Called when moving away from it.
		/// </summary>
		/// <param name="target">The page we'll moving to.</param>
		void OnLeave(IPage target);
	}
}

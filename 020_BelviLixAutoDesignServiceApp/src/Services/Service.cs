namespace BelviLix.AutoDesign.ServiceApp.Services
{
	/// <summary>
	/// Parameterless callback that is run on each tick.
	/// </summary>
	public delegate void InvokeDelegate();

	/// <summary>
	/// Runs a delegate over and over, with a pause between calls, for as long as Enabled stays
	/// true.
	/// </summary>
	public class PeriodicalInvokeService
	{
		#region --- Constructor(s) ---

		/// <summary>
		/// Initializes a new instance of the <see cref="PeriodicalInvokeService"/> class.
		/// </summary>
		/// <param name="refreshDelegate"><see cref="InvokeDelegate"/> that will be peridically called.</param> 
		public PeriodicalInvokeService(InvokeDelegate refreshDelegate)
		{
			this.RefreshDelegate = refreshDelegate;
		}

		#endregion --- Constructor(s) ---

		#region --- Properties ---

		/// <summary>
		/// Interval in milliseconds.
		/// </summary>
		public int IntervalInMilliseconds { get; set; } = 50;

		/// <summary>
		/// <see cref="InvokeDelegate"/> that will be peridically called.
		/// </summary>
		private InvokeDelegate RefreshDelegate { get; set; }

		private bool _Enabled = false;

		/// <summary>
		/// Gets or sets a value indicating whether this <see cref="PeriodicalInvokeService"/> is enabled.
		/// <para>true, if this <see cref="PeriodicalInvokeService"/> is enabled, false if not.</para>
		/// </summary>
		public bool Enabled
		{
			get
			{
				return this._Enabled;
			}

			set
			{
				// Setting the current value again does nothing, so a loop that is already running
				// is never started twice.
				if (this._Enabled != value)
				{
					this._Enabled = value;

					if (value)
					{
						// Each start gets a new token source, because a source that has been
						// cancelled cannot be used again.
						this.CancellationTokenSource = new CancellationTokenSource();
						this.RefreshViewTask = this.GetNewTask(this.CancellationTokenSource.Token);
					}
					else
					{
						// Cancelling only stops the loop at its next check, so one more call may
						// still happen after Enabled is set to false.
						this.CancellationTokenSource?.Cancel();
						this.CancellationTokenSource = null;
						this.RefreshViewTask = null;
					}
				}
			}
		}

		private CancellationTokenSource CancellationTokenSource { get; set; }

		private Task RefreshViewTask { get; set; }

		#endregion --- Properties ---

		#region --- Methods ---

		private async Task GetNewTask(CancellationToken token)
		{
			// The delegate is called right away and then after each delay, so the gap between
			// calls is the interval plus the time the call takes. The delay is not passed the
			// token, so it always runs its full length.
			while (!token.IsCancellationRequested)
			{
				try
				{
					this.RefreshDelegate.Invoke();
				}
				catch (Exception ex)
				{
					// A failing call does not end the loop; the next tick runs as usual.
					System.Diagnostics.Debug.WriteLine(ex);
				}
				// The interval is read again on every pass, so a change takes effect from the next
				// wait.
				await Task.Delay(this.IntervalInMilliseconds);
			}
		}

		#endregion --- Methods ---
	}
}

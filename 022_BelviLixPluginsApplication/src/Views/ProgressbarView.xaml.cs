/*
 * Shows a modal progress window for a long job passed in as a callback. The job starts only once
 * the window has rendered, receives the window itself, reports steps through UpdateStatus and ends
 * the dialog with CloseView.
 */
using System;
using System.Windows;

namespace BelviLix.Plugins.Application.Views
{
   public partial class ProgressbarView : Window
   {
      public ProgressbarView(string title, string operationDescription, int numberOfSteps, Func<ProgressbarView, bool> runProcess)
      {
         InitializeComponent();
         Title = title;
         OperationDesc.Content = operationDescription;
         this.runProcess = runProcess;

         ProgBar.Minimum = 0;
         currentStep = 0;
         ProgBar.Maximum = numberOfSteps;
         this.numberOfSteps = numberOfSteps;

         StatusText.Content = $"{currentStep}/{this.numberOfSteps}";
      }

      private Func<ProgressbarView, bool> runProcess;
      private delegate void ProgressBarDelegate();
      private int currentStep;
      private int numberOfSteps;

      public void UpdateStatus(int stepNumber)
      {
         currentStep = stepNumber;
         // Invoking DoEvents at Background priority from the UI thread lets pending
         // higher-priority work such as rendering run first, so the bar repaints during a
         // synchronous job; step 3 of 10 shows "3/10".
         this.Dispatcher.Invoke(
            new ProgressBarDelegate(DoEvents),
            System.Windows.Threading.DispatcherPriority.Background);
      }

      public void DoEvents()
      {
         ProgBar.Value = currentStep;
         StatusText.Content = $"{currentStep}/{numberOfSteps}";
      }

      public void CloseView(bool status)
      {
         DialogResult = status;
         Close();
      }

      private void Window_ContentRendered(object sender, EventArgs e)
      {
         // Starting here rather than in the constructor lets the window appear before the job
         // runs.
         runProcess(this);
      }
   }
}

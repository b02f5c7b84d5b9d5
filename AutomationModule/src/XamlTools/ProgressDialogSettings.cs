/*
 * Carries the options ProgressDialog reads when it builds its window: cancel button visibility, an
 * indeterminate or stepped progress bar, the title, the executable whose file name is passed when
 * a script is cancelled, and the step count.
 */
using System;

namespace AutomationModule.XamlTools
{

  public class ProgressDialogSettings
  {
    private bool showSubLabelStatus;
    public bool ShowSubLabel { get => showSubLabelStatus; set => showSubLabelStatus = value; }

    private bool showCancelButtonStatus;
    public bool ShowCancelButton { get => showCancelButtonStatus; set => showCancelButtonStatus = value; }

    private bool showProgressBarIndeterminate;
    public bool ShowProgressBarIndeterminate { get => showProgressBarIndeterminate; set => showProgressBarIndeterminate = value; }

    private string operationTitleLabel;
    public string OperationTitle { get => operationTitleLabel; set => operationTitleLabel = value; }

    private string executableFile;
    public string ExecutableFile { get => executableFile; set => executableFile = value; }


    /// <summary>
    /// Becomes the progress bar's Maximum only when the bar is not indeterminate; ProgressDialog
    /// switches the maximum to 100 once console output reports a percentage.
    /// </summary>
    private int numberOfSteps;
    public int NumberOfSteps { get => numberOfSteps; set => numberOfSteps = value; }

    /// <summary>
    /// The defaults give a two-step bar titled Progress with an empty executable path.
    /// </summary>
    public ProgressDialogSettings
    (
      bool showSubLabel,
      bool showCancelButton,
      bool showProgressBarIndeterminate,
      string operationTitle = "Progress",
      int numberOfSteps = 2,
      string executableFile = ""
    )
    {

      ShowSubLabel = showSubLabel;
      ShowCancelButton = showCancelButton;
      ShowProgressBarIndeterminate = showProgressBarIndeterminate;
      NumberOfSteps = numberOfSteps;
      OperationTitle = operationTitle;
      ExecutableFile = executableFile;
    }
  }

}

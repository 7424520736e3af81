/*
 * Shows Windows Forms message boxes with standard titles and icons, and turns Win32 error codes
 * into readable system text. The base Show methods pass the message through NormalizeNewLines
 * before MessageBox.Show. The composite methods fill a resource template by replacing a token
 * fetched from ResourceStrings with the caller's value, append detail text, and then call a base
 * method, so the whole text is normalized once. Every method returns the DialogResult of the box
 * it shows.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows.Forms;

/// <summary>
/// Stateless; every member is static and builds its text fresh on each call.
/// </summary>
internal sealed class MessageBoxHelper
{
    /// <summary>
    /// Marshal.GetLastWin32Error holds the error of the most recent P/Invoke call declared with
    /// SetLastError, so call this right after the failing call, before any other interop call can
    /// overwrite the code.
    /// </summary>
    internal static string GetLastErrorMessage()
    {
        return MessageBoxHelper.GetWin32ErrorMessage(Marshal.GetLastWin32Error());
    }

    /// <summary>
    /// Win32Exception looks up the system message text for the code, so callers get readable text
    /// rather than a bare number.
    /// </summary>
    internal static string GetWin32ErrorMessage(int errorCode)
    {
        return new Win32Exception(errorCode).Message;
    }

    /// <summary>
    /// Replaces every occurrence of the token from ResourceStrings with the platform line break; a
    /// null text throws, because Replace is called on it.
    /// </summary>
    internal static string NormalizeNewLines(string text)
    {
        return text.Replace(ResourceStrings.GetString(88197), Environment.NewLine);
    }

    /// <summary>
    /// The owner overload parents the dialog to the given window, so it stays in front of that
    /// window.
    /// </summary>
    internal static DialogResult ShowMessageInOwner(IWin32Window owner, string message, string title, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton)
    {
        return MessageBox.Show(owner, MessageBoxHelper.NormalizeNewLines(message), title, buttons, icon, defaultButton);
    }

    internal static DialogResult ShowMessageWithTitle(string message, string title, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton)
    {
        return MessageBox.Show(MessageBoxHelper.NormalizeNewLines(message), title, buttons, icon, defaultButton);
    }

    /// <summary>
    /// Uses the Information icon with an OK button; the result is always OK unless the box is
    /// closed another way.
    /// </summary>
    internal static DialogResult ShowDefaultMessage(string message)
    {
        return MessageBox.Show(MessageBoxHelper.NormalizeNewLines(message), Project.Properties.Resources.InformationTitle, MessageBoxButtons.OK, MessageBoxIcon.Information);
    }

    internal static DialogResult ShowMessageWithButtons(string message, MessageBoxButtons buttons)
    {
        return MessageBox.Show(MessageBoxHelper.NormalizeNewLines(message), Project.Properties.Resources.InformationTitle, buttons, MessageBoxIcon.Information);
    }

    internal static DialogResult ShowWarningMessage(string message)
    {
        return MessageBox.Show(MessageBoxHelper.NormalizeNewLines(message), Project.Properties.Resources.WarningTitle, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
    }

    internal static DialogResult ShowWarningWithButtons(string message, MessageBoxButtons buttons)
    {
        return MessageBox.Show(MessageBoxHelper.NormalizeNewLines(message), Project.Properties.Resources.WarningTitle, buttons, MessageBoxIcon.Exclamation);
    }

    internal static DialogResult ShowErrorMessage(string message)
    {
        return MessageBox.Show(MessageBoxHelper.NormalizeNewLines(message), Project.Properties.Resources.ErrorTitle, MessageBoxButtons.OK, MessageBoxIcon.Hand);
    }

    internal static DialogResult ShowErrorWithButtons(string message, MessageBoxButtons buttons)
    {
        return MessageBox.Show(MessageBoxHelper.NormalizeNewLines(message), Project.Properties.Resources.ErrorTitle, buttons, MessageBoxIcon.Hand);
    }

    /// <summary>
    /// The notice and alert methods use the same Hand icon as the error methods and differ only in
    /// their title.
    /// </summary>
    internal static DialogResult ShowNoticeMessage(string message)
    {
        return MessageBox.Show(MessageBoxHelper.NormalizeNewLines(message), Project.Properties.Resources.NoticeTitle, MessageBoxButtons.OK, MessageBoxIcon.Hand);
    }

    internal static DialogResult ShowNoticeWithButtons(string message, MessageBoxButtons buttons)
    {
        return MessageBox.Show(MessageBoxHelper.NormalizeNewLines(message), Project.Properties.Resources.NoticeTitle, buttons, MessageBoxIcon.Hand);
    }

    internal static DialogResult ShowAlertMessage(string message)
    {
        return MessageBox.Show(MessageBoxHelper.NormalizeNewLines(message), Project.Properties.Resources.AlertTitle, MessageBoxButtons.OK, MessageBoxIcon.Hand);
    }

    internal static DialogResult ShowAlertWithButtons(string message, MessageBoxButtons buttons)
    {
        return MessageBox.Show(MessageBoxHelper.NormalizeNewLines(message), Project.Properties.Resources.AlertTitle, buttons, MessageBoxIcon.Hand);
    }

    /// <summary>
    /// YesNo buttons, so the caller checks for DialogResult.Yes or DialogResult.No.
    /// </summary>
    internal static DialogResult ShowConfirmMessage(string message)
    {
        return MessageBox.Show(MessageBoxHelper.NormalizeNewLines(message), Project.Properties.Resources.ConfirmTitle, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
    }

    /// <summary>
    /// Puts one blank line between message and detail; unlike the other methods this text skips
    /// NormalizeNewLines, so any tokens in it are shown as they are.
    /// </summary>
    internal static DialogResult ShowTwoPartMessage(string message, string detail)
    {
        return MessageBox.Show(message + Environment.NewLine + Environment.NewLine + detail, Project.Properties.Resources.ErrorDetailsTitle, MessageBoxButtons.OK, MessageBoxIcon.Hand);
    }

    internal static DialogResult ShowTwoPartMessageInOwner(IWin32Window owner, string message, string detail)
    {
        return MessageBox.Show(owner, message + Environment.NewLine + Environment.NewLine + detail, Project.Properties.Resources.ErrorDetailsTitle, MessageBoxButtons.OK, MessageBoxIcon.Hand);
    }

    /// <summary>
    /// Template with the value inserted, a blank line, then detail; the whole result is normalized
    /// inside ShowErrorMessage.
    /// </summary>
    internal static DialogResult ShowErrorWithDetail(string value, string detail)
    {
        return MessageBoxHelper.ShowErrorMessage(Project.Properties.Resources.ErrorWithItem.Replace(ResourceStrings.GetString(88223), value) + Environment.NewLine + Environment.NewLine + detail);
    }

    /// <summary>
    /// Layout is the filled template, a line break, detail, a blank line, then extra.
    /// </summary>
    internal static DialogResult ShowErrorWithThreeParts(string value, string detail, string extra)
    {
        return MessageBoxHelper.ShowErrorMessage(Project.Properties.Resources.ErrorWithItem.Replace(ResourceStrings.GetString(88219), value) + Environment.NewLine + detail + Environment.NewLine + Environment.NewLine + extra);
    }

    /// <summary>
    /// From here on most helpers share one shape: fill the template with the value, put the detail
    /// on the next line, show the box; only the template, its token and the box kind change.
    /// </summary>
    internal static DialogResult ShowErrorWithReason(string value, string detail)
    {
        return MessageBoxHelper.ShowErrorMessage(Project.Properties.Resources.CannotProcessItem.Replace(ResourceStrings.GetString(88298), value) + Environment.NewLine + detail);
    }

    internal static DialogResult ShowErrorWithCause(string value, string detail)
    {
        return MessageBoxHelper.ShowErrorMessage(Project.Properties.Resources.ItemFailed.Replace(ResourceStrings.GetString(88294), value) + Environment.NewLine + detail);
    }

    internal static DialogResult ShowWarningWithDetail(string value, string detail)
    {
        return MessageBoxHelper.ShowWarningMessage(Project.Properties.Resources.PleaseCheckItem.Replace(ResourceStrings.GetString(88075), value) + Environment.NewLine + detail);
    }

    internal static DialogResult ShowWarningWithCause(string value, string detail)
    {
        return MessageBoxHelper.ShowWarningMessage(Project.Properties.Resources.ItemMayBeWrong.Replace(ResourceStrings.GetString(88071), value) + Environment.NewLine + detail);
    }

    /// <summary>
    /// Null, empty or whitespace-only detail leaves just the base text, so no empty details section
    /// is shown.
    /// </summary>
    internal static DialogResult ShowWarningUnlessEmpty(string detail)
    {
        string message = Project.Properties.Resources.FinishedWithWarnings;
        if (!string.IsNullOrWhiteSpace(detail))
        {
            // Detail is wrapped between two tokens from ResourceStrings and follows the details
            // label after a blank line.
            message = message + Environment.NewLine + Environment.NewLine + Project.Properties.Resources.DetailsLabel + ResourceStrings.GetString(88092) + detail + ResourceStrings.GetString(88659);
        }
        return MessageBoxHelper.ShowWarningMessage(message);
    }

    internal static DialogResult ShowErrorWithTarget(string value, string detail)
    {
        return MessageBoxHelper.ShowErrorMessage(Project.Properties.Resources.CannotWriteItem.Replace(ResourceStrings.GetString(88685), value) + Environment.NewLine + detail);
    }

    internal static DialogResult ShowErrorWithSource(string value, string detail)
    {
        return MessageBoxHelper.ShowErrorMessage(Project.Properties.Resources.CannotReadItem.Replace(ResourceStrings.GetString(88681), value) + Environment.NewLine + detail);
    }

    internal static DialogResult ShowErrorWithPath(string value, string detail)
    {
        return MessageBoxHelper.ShowErrorMessage(Project.Properties.Resources.InvalidPath.Replace(ResourceStrings.GetString(88702), value) + Environment.NewLine + detail);
    }

    internal static DialogResult ShowErrorWithName(string value, string detail)
    {
        return MessageBoxHelper.ShowErrorMessage(Project.Properties.Resources.CannotSaveItem.Replace(ResourceStrings.GetString(87438), value) + Environment.NewLine + detail);
    }

    /// <summary>
    /// The two Replace calls run in order, so a first value that itself contains the second token
    /// would have that text replaced by the second value as well.
    /// </summary>
    internal static DialogResult ShowErrorWithNameAndDetail(string firstValue, string secondValue, string detail)
    {
        return MessageBoxHelper.ShowErrorMessage(Project.Properties.Resources.CannotCopyItem.Replace(ResourceStrings.GetString(87441), firstValue).Replace(ResourceStrings.GetString(87462), secondValue) + Environment.NewLine + detail);
    }

    internal static DialogResult ShowErrorWithTwoValues(string firstValue, string secondValue, string detail)
    {
        return MessageBoxHelper.ShowErrorMessage(Project.Properties.Resources.CannotMoveItem.Replace(ResourceStrings.GetString(87346), firstValue).Replace(ResourceStrings.GetString(87381), secondValue) + Environment.NewLine + detail);
    }

    internal static DialogResult ShowWarningWithName(string value, string detail)
    {
        return MessageBoxHelper.ShowWarningMessage(Project.Properties.Resources.ItemMissing.Replace(ResourceStrings.GetString(87420), value) + Environment.NewLine + detail);
    }

    /// <summary>
    /// Shown as a warning with YesNo buttons; the caller reads Yes or No from the result.
    /// </summary>
    internal static DialogResult ShowQuestionWithName(string value, string detail)
    {
        return MessageBoxHelper.ShowWarningWithButtons(Project.Properties.Resources.ItemExistsOverwrite.Replace(ResourceStrings.GetString(87418), value) + Environment.NewLine + detail, MessageBoxButtons.YesNo);
    }

    internal static DialogResult ShowErrorWithItem(string value, string detail)
    {
        return MessageBoxHelper.ShowErrorMessage(Project.Properties.Resources.CannotDeleteItem.Replace(ResourceStrings.GetString(87414), value) + Environment.NewLine + detail);
    }

    /// <summary>
    /// An error code of zero adds no code lines; a code such as 5 adds the code label with 5 and
    /// then the system text that GetWin32ErrorMessage returns for 5.
    /// </summary>
    internal static DialogResult ShowErrorWithCode(int errorCode, string detail)
    {
        string message = Project.Properties.Resources.SystemErrorOccurred + ResourceStrings.GetString(87174);
        if (errorCode != 0)
        {
            message = message + Environment.NewLine + Environment.NewLine + Project.Properties.Resources.ErrorCodeLabel + ResourceStrings.GetString(87279) + errorCode.ToString();
            message = message + Environment.NewLine + Project.Properties.Resources.ErrorTextLabel + ResourceStrings.GetString(87279) + MessageBoxHelper.GetWin32ErrorMessage(errorCode);
        }
        // Detail is appended after a line break even when the code is zero; a null detail adds
        // nothing beyond that line break.
        return MessageBoxHelper.ShowErrorMessage(message + Environment.NewLine + detail);
    }

    /// <summary>
    /// No detail part here: only the template, with both values inserted in order, is shown.
    /// </summary>
    internal static DialogResult ShowErrorWithValues(string firstValue, string secondValue)
    {
        return MessageBoxHelper.ShowErrorMessage(Project.Properties.Resources.ValuesDoNotMatch.Replace(ResourceStrings.GetString(87274), firstValue).Replace(ResourceStrings.GetString(87054), secondValue));
    }
}

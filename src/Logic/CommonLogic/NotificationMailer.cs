/*
 * Turns a help desk request into an e-mail notification and sends it over SMTP.
 * BuildAndSendNotification loads the application parameters and the request detail. It fills a
 * general subject template, and a general body template in HTML mode, through ReplaceMailTokens.
 * It then picks recipients and an extra or replacement template according to the notification
 * type. The recipient list is deduplicated and filtered through IsValidEmailAddress, a link back
 * to the application is appended, and SendSmtpMessage delivers the message. The type branches
 * write their substituted templates back into the loaded parameters object before using them,
 * while ExtractTaggedValue stands apart and reads one tagged value out of a text such as a
 * subject.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Mail;
using System.Net.Mime;
using System.Text;

/// <summary>
/// Builds and sends the help desk e-mail notifications.
/// </summary>
internal sealed class NotificationMailer
{
    /// <summary>
    /// Scope codes kept as one-letter strings; being const, their values are copied into each place
    /// that uses them at compile time.
    /// </summary>
    internal const string ScopeUser = "U";
    internal const string ScopeSystem = "S";
    internal const string ScopeMachine = "M";
    internal const string ScopeNetwork = "N";
    internal const string ScopeRegion = "R";
    internal const string ScopePlatform = "P";
    internal const string ScopeAll = "A";
    /// <summary>
    /// Route paths written without a leading slash.
    /// </summary>
    internal const string ListRequestRoute = "Request/RequestList/ViewRequestList";
    internal const string DetailRequestRoute = "Request/RequestDetail/ViewRequestDetail";
    internal const string ReplacementMarker = "##";
    internal const string RequestIdField = "RequestId";
    internal const string CategoryField = "Category";
    internal const string PriorityField = "Priority";
    internal const string EmailField = "Email";

    internal const string AuditResultSubject = "#EvroNia Audit Result#";
    internal const string MonitoringResultSubject = "#EvroNia Monitoring Result#";

    /// <summary>
    /// Determines whether the specified email address is valid.
    /// </summary>
    /// <param name="source">The email address.</param>
    /// <returns>True if the address is valid, false otherwise</returns>
    internal static bool IsValidEmailAddress(string source)
    {
        // Starts true and is cleared by any failed check below, so the single warning at the end
        // covers every kind of rejection.
        bool validEmail = true;

        // Blank input, or input containing the configured resource text, is rejected before any
        // parsing is tried.
        if (string.IsNullOrWhiteSpace(source) || source.Contains(ResourceStrings.GetString(87050)) == true)
        {
            validEmail = false;
        }
        else if (source.Length < 4)
        {
            // Anything under four characters, such as "a@b", is rejected without parsing.
            validEmail = false;
        }
        else
        {
            try
            {
                // MailAddress throws FormatException for text it cannot parse; the catch below
                // turns that into false.
                MailAddress ma = new MailAddress(source);
                if (ma.Address.Equals(source, StringComparison.OrdinalIgnoreCase) == false)
                {
                    validEmail = false;
                }
            }
            catch
            {
                validEmail = false;
            }
        }

        if (validEmail == false)
        {
            // Logs the rejected input between two resource texts. Callers such as the recipient
            // loop therefore leave one warning for each dropped entry, including the empty string
            // ResolveRecipientEmail returns.
            ConfigStore.logger.LogWarning(string.Concat(ResourceStrings.GetString(87061), source, ResourceStrings.GetString(87077)));
        }

        return validEmail;
    }

    /// <summary>
    /// Gets the email address that belongs to the request.
    /// </summary>
    /// <param name="request">The request.</param>
    /// <returns>The email address, or an empty string if it is not valid.</returns>
    internal static string ResolveRecipientEmail(UserRequestDao.UserRequest request)
    {
        // When the requester filed the request for themselves, the stored requester e-mail is
        // used; otherwise the customer's address is looked up by id through PersonStore.
        string email = (request.RequesterId == request.CustomerId) ? request.RequesterEmail : PersonStore.LoadEmail(request.CustomerId);
        if (IsValidEmailAddress(email) == false)
        {
            // Returns an empty string rather than null, so callers can add the result straight to
            // a recipient list; the later validation pass in BuildAndSendNotification drops it.
            return "";
        }
        else
        {
            return email;
        }
    }

    /// <summary>
    /// Gets the value of a tagged parameter in the text.
    /// </summary>
    /// <param name="text">The text searched, a mail subject</param>
    /// <param name="tagName">The tag's name</param>
    /// <returns>The parameter's value, or an empty string if it is not found.</returns>
    internal static string ExtractTaggedValue(string text, string tagName)
    {
        // Either argument blank gives an empty result without any searching.
        if (string.IsNullOrWhiteSpace(text) || string.IsNullOrWhiteSpace(tagName))
        {
            return "";
        }

        // The tag delimiter and the value marker both come from resources; every search below
        // ignores case.
        string tag = ResourceStrings.GetString(87122);
        string valueMarker = ResourceStrings.GetString(87139);

        // Finds the tag text directly followed by the tag name; the first such occurrence wins.
        int paramStart = text.IndexOf(tag + tagName, StringComparison.OrdinalIgnoreCase);
        if (paramStart < 0)
        {
            return "";
        }

        // The closing tag is searched from just after the opening tag text, so the next tag
        // occurrence after the opening one ends the parameter. If the tag is written T and the
        // marker V, then in "xTPriorityV2Ty" the parameter starts at index 1 and ends at the
        // second T.
        int paramEnd = text.IndexOf(tag, paramStart + tag.Length, StringComparison.OrdinalIgnoreCase);
        if (paramEnd <= 0)
        {
            return "";
        }

        // The marker must fall after the opening tag and before the closing one; a marker
        // belonging to a later tag lies past paramEnd and yields an empty result.
        int valueStart = text.IndexOf(valueMarker, paramStart, StringComparison.OrdinalIgnoreCase);
        if (valueStart <= 0 || valueStart >= paramEnd)
        {
            return "";
        }

        // The length is the span from the end of the marker to the start of the closing tag, so in
        // the example above the result is "2".
        return text.Substring(valueStart + valueMarker.Length, paramEnd - valueStart - valueMarker.Length);
    }

    /// <summary>
    /// Replaces the request tokens in the mail text.
    /// </summary>
    /// <param name="inputBody">The input text.</param>
    /// <param name="detail">The request detail.</param>
    /// <returns>The text with the tokens replaced.</returns>
    internal static string ReplaceMailTokens(string inputBody, UserRequestDao.UserRequestDetail detail)
    {
        // Subjects go through this overload, which inserts values without HTML encoding.
        return ReplaceMailTokens(inputBody, detail, false);
    }

    /// <summary>
    /// Replaces the request tokens in the mail text, HTML-encoding the values when the text is HTML.
    /// </summary>
    /// <param name="inputBody">The input text.</param>
    /// <param name="detail">The request detail.</param>
    /// <param name="html">Whether the text is HTML.</param>
    /// <returns>The text with the tokens replaced.</returns>
    private static string ReplaceMailTokens(string inputBody, UserRequestDao.UserRequestDetail detail, bool html)
    {
        string generatedBody = inputBody;

        // The owner name is encoded first. If the request's category has a name, the encoded
        // category name and a resource separator are put in front of it, so the owner token shows
        // the category followed by the owner.
        string ownerName = EncodeValue(detail.OwnerName, html);
        string categoryName = RequestCategoryStore.GetNameById(detail.Request.CategoryId);
        if (categoryName != "")
        {
            ownerName = EncodeValue(categoryName, html) + ResourceStrings.GetString(87986) + ownerName;
        }

        // The id is an integer and needs no encoding. The next replacement puts the same id
        // between two copies of one resource text.
        generatedBody = generatedBody.Replace(ResourceStrings.GetString(88046), detail.Request.Id.ToString());
        generatedBody = generatedBody.Replace(ResourceStrings.GetString(87817), ResourceStrings.GetString(87835) + detail.Request.Id.ToString() + ResourceStrings.GetString(87835));
        generatedBody = generatedBody.Replace(ResourceStrings.GetString(88048), EncodeValue(detail.ManagerFullName, html));
        generatedBody = generatedBody.Replace(ResourceStrings.GetString(87902), EncodeValue(detail.EmployeeFullName, html));
        generatedBody = generatedBody.Replace(ResourceStrings.GetString(88061), EncodeValue(detail.Request.RequesterEmail, html));
        // The customer's e-mail is fetched from PersonStore on every call, so each template filled
        // costs one lookup.
        generatedBody = generatedBody.Replace(ResourceStrings.GetString(87871), EncodeValue(PersonStore.LoadEmail(detail.Request.CustomerId), html));
        generatedBody = generatedBody.Replace(ResourceStrings.GetString(87844), EncodeValue(detail.DisplayName, html));
        generatedBody = generatedBody.Replace(ResourceStrings.GetString(87828), ownerName);
        generatedBody = generatedBody.Replace(ResourceStrings.GetString(87886), EncodeValue(detail.OwnerEmail, html));

        // Deadline and due date are stored as Unix seconds. Their tokens are replaced only when a
        // value exists; otherwise the token text stays in the output as written.
        if (detail.Request.Deadline.HasValue)
        {
            // Converted through UnixTime and formatted with a resource format string under the
            // current culture, so the text depends on the culture the code runs in.
            DateTime deadline = UnixTime.FromUnixSeconds(detail.Request.Deadline.Value);
            generatedBody = generatedBody.Replace(ResourceStrings.GetString(87891), EncodeValue(deadline.ToString(ResourceStrings.GetString(87933), DateTimeFormatInfo.CurrentInfo), html));
        }
        if (detail.Request.DueDate.HasValue)
        {
            DateTime dueDate = UnixTime.FromUnixSeconds(detail.Request.DueDate.Value);
            generatedBody = generatedBody.Replace(ResourceStrings.GetString(87935), EncodeValue(dueDate.ToString(ResourceStrings.GetString(87933), DateTimeFormatInfo.CurrentInfo), html));
        }

        // Subject, description and contact e-mail come from the request itself. In HTML mode they
        // are encoded, so markup in user text appears as plain characters.
        generatedBody = generatedBody.Replace(ResourceStrings.GetString(87689), EncodeValue(detail.Request.Subject, html));
        generatedBody = generatedBody.Replace(ResourceStrings.GetString(87707), EncodeValue(detail.Request.Description, html));
        generatedBody = generatedBody.Replace(ResourceStrings.GetString(87720), EncodeValue(detail.Request.ContactEmail, html));
        return generatedBody;
    }

    /// <summary>
    /// HTML-encodes the value when it goes into HTML text.
    /// </summary>
    private static string EncodeValue(string value, bool html)
    {
        // WebUtility.HtmlEncode turns characters such as < and & into entities. string.Replace
        // treats a null replacement as empty, so a null value removes its token.
        return html ? WebUtility.HtmlEncode(value) : value;
    }

    /// <summary>
    /// Builds the notification for the request and sends it to the configured recipients.
    /// </summary>
    /// <param name="requestId">The request identifier.</param>
    /// <param name="notificationType">The kind of notification.</param>
    /// <returns>True if email was sent, false otherwise</returns>
    public static bool BuildAndSendNotification(int requestId, int notificationType, string value1 = "", string value2 = "", string value3 = "", string value4 = "", string value5 = "")
    {
        // Three line-break texts come from resources. lineBreak follows the general body and
        // serves plain text, newLine is the sequence converted later, and htmlBreak is its HTML
        // form.
        string lineBreak = ResourceStrings.GetString(87746);
        string newLine = ResourceStrings.GetString(87775);
        string htmlBreak = ResourceStrings.GetString(87764);

        // See the flag which indicates whether email notification is enabled.
        HelpDeskSettings.ApplicationParameters parameters = HelpDeskSettings.LoadApplicationParameters();
        // Compared after uppercasing, so the disabling value matches in any letter case. This runs
        // before the try: returning here only logs a warning and sends nothing.
        if (parameters.EmailNotification2.ToUpper() == ResourceStrings.GetString(87789))
        {
            ConfigStore.logger.LogWarning(ResourceStrings.GetString(87791));
            return false;
        }

        List<string> recipients = new List<string>();

        // Trailing slashes are trimmed so the route suffix joins with exactly the separator it
        // brings.
        string url = HelpDeskSettings.GetParameterText(HelpDeskSettings.HdApplicationParametersEnumType.BaseURL).TrimEnd('/');
        string applicationUrl;

        // A requestId of -1 selects the list link; any other id becomes a detail link ending in
        // that id.
        if (requestId != -1)
        {
            applicationUrl = string.Concat(url, ResourceStrings.GetString(87566), requestId.ToString());
        }
        else
        {
            applicationUrl = string.Concat(url, ResourceStrings.GetString(87610));
        }

        // Declared outside the try so the finally block can dispose it on every path, including
        // the early false returns and rethrown exceptions.
        MailMessage message = null;
        try
        {
            // Loading and message construction sit inside the try. A From address that MailAddress
            // cannot parse, or any load failure, is logged together with the SMTP settings and
            // rethrown.
            UserRequestDao.UserRequestDetail detail = UserRequestDao.LoadDetail(requestId);
            // IsBodyHtml is set to true here and nothing in this method changes it. The type
            // branches below may replace the subject and either extend or replace the body.
            message = new MailMessage
            {
                BodyEncoding = Encoding.UTF8,
                IsBodyHtml = true,
                From = new MailAddress(parameters.EmailAddressFrom2),
                Subject = ReplaceMailTokens(parameters.EmailNotificationSubject2, detail),
                Body = string.Concat(ReplaceMailTokens(parameters.EmailNotificationBody2, detail, true), lineBreak)
            };

            // The type branches form an else-if chain, so only the first match runs. A type that
            // matches none adds no recipients and ends at the empty-list return below.
            if (notificationType == 1)
            {
                string roles = HelpDeskSettings.GetParameterText(HelpDeskSettings.HdApplicationParametersEnumType.EmailNotificationNewRequestRecipientRoles);
                // Contains is a substring test on the configured role text, so one setting can
                // enable several roles at once.
                if (roles.Contains(ResourceStrings.GetString(87651)))
                {
                    recipients.Add(ResolveRecipientEmail(detail.Request));
                }

                if (roles.Contains(ResourceStrings.GetString(87677)))
                {
                    // The group stays null, meaning no group filter, unless a setting asks for the
                    // solver's group. The second setting, whenever it has a value, overrides the
                    // first both ways: first true and second false gives null and all the
                    // category's solvers.
                    int? group = null;
                    if (HelpDeskSettings.IsParameterTrue(HelpDeskSettings.HdApplicationParametersEnumType.EmailNotificationNewRequestSolverGroupOnly))
                    {
                        group = detail.Request.SolverGroupId;
                    }
                    if (HelpDeskSettings.HasParameterValue(HelpDeskSettings.HdApplicationParametersEnumType.EmailNotificationNewRequestSolverGroupOnly2))
                    {
                        group = HelpDeskSettings.IsParameterTrue(HelpDeskSettings.HdApplicationParametersEnumType.EmailNotificationNewRequestSolverGroupOnly2) ? detail.Request.SolverGroupId : null;
                    }
                    recipients.AddRange(PersonStore.ListSolverEmails(detail.Request.CategoryId, group));
                }

                if (roles.Contains(ResourceStrings.GetString(87679)))
                {
                    recipients.AddRange(PersonStore.ListManagerEmails(detail.Request.CategoryId));
                }

                if (string.IsNullOrWhiteSpace(parameters.EmailNotificationNewRequestTempl2) == false)
                {
                    if (string.IsNullOrWhiteSpace(parameters.EmailNotificationNewRequestTemplSubject2) == false)
                    {
                        // The type-specific subject replaces the general one only when it is
                        // configured; the type template body is appended after the general body.
                        message.Subject = ReplaceMailTokens(parameters.EmailNotificationNewRequestTemplSubject2, detail);
                    }
                    message.Body += ReplaceMailTokens(parameters.EmailNotificationNewRequestTempl2, detail, message.IsBodyHtml);
                }
            }
            else if (notificationType == 2)
            {
                string roles = HelpDeskSettings.GetParameterText(HelpDeskSettings.HdApplicationParametersEnumType.EmailNotificationSolverAssignmentRecipientRoles);
                if (roles.Contains(ResourceStrings.GetString(87651)))
                {
                    recipients.Add(ResolveRecipientEmail(detail.Request));
                }

                if (roles.Contains(ResourceStrings.GetString(87677)))
                {
                    // For an assignment only the assigned solver is notified, not the category's
                    // solvers.
                    recipients.Add(PersonStore.LoadEmail(detail.Request.SolverId));
                }

                if (roles.Contains(ResourceStrings.GetString(87679)))
                {
                    recipients.AddRange(PersonStore.ListManagerEmails(detail.Request.CategoryId));
                }

                if (string.IsNullOrWhiteSpace(parameters.EmailNotificationSolverAssignmentTempl2) == false)
                {
                    if (string.IsNullOrWhiteSpace(parameters.EmailNotificationSolverAssignmentTemplSubject2) == false)
                    {
                        message.Subject = ReplaceMailTokens(parameters.EmailNotificationSolverAssignmentTemplSubject2, detail);
                    }
                    message.Body += ReplaceMailTokens(parameters.EmailNotificationSolverAssignmentTempl2, detail, message.IsBodyHtml);
                }
            }
            else if (notificationType == IntConstants.Value(17))
            {
                string roles = HelpDeskSettings.GetParameterText(HelpDeskSettings.HdApplicationParametersEnumType.EmailNotificationRequestDelegationRecipientRoles);
                if (roles.Contains(ResourceStrings.GetString(87651)))
                {
                    recipients.Add(ResolveRecipientEmail(detail.Request));
                }

                if (roles.Contains(ResourceStrings.GetString(87677)))
                {
                    // A delegated request that has a solver notifies that solver; without one,
                    // every solver of the category is listed with no group filter.
                    if (detail.Request.SolverId.HasValue)
                    {
                        recipients.Add(PersonStore.LoadEmail(detail.Request.SolverId));
                    }
                    else
                    {
                        recipients.AddRange(PersonStore.ListSolverEmails(detail.Request.CategoryId, null));
                    }
                }

                if (roles.Contains(ResourceStrings.GetString(87679)))
                {
                    recipients.AddRange(PersonStore.ListManagerEmails(detail.Request.CategoryId));
                }

                if (string.IsNullOrWhiteSpace(parameters.EmailNotificationRequestDelegationTempl2) == false)
                {
                    // Placeholders are filled before token replacement: raw values go into the
                    // subject and HTML-encoded values into the body. The results are written back
                    // into the loaded parameters object, so the substituted text is what
                    // ReplaceMailTokens then processes.
                    parameters.EmailNotificationRequestDelegationTemplSubject2 = parameters.EmailNotificationRequestDelegationTemplSubject2.Replace(ResourceStrings.GetString(87673), value1);
                    parameters.EmailNotificationRequestDelegationTemplSubject2 = parameters.EmailNotificationRequestDelegationTemplSubject2.Replace(ResourceStrings.GetString(86408), value2);
                    parameters.EmailNotificationRequestDelegationTemplSubject2 = parameters.EmailNotificationRequestDelegationTemplSubject2.Replace(ResourceStrings.GetString(86420), value3);
                    parameters.EmailNotificationRequestDelegationTempl2 = parameters.EmailNotificationRequestDelegationTempl2.Replace(ResourceStrings.GetString(87673), EncodeValue(value1, message.IsBodyHtml));
                    parameters.EmailNotificationRequestDelegationTempl2 = parameters.EmailNotificationRequestDelegationTempl2.Replace(ResourceStrings.GetString(86408), EncodeValue(value2, message.IsBodyHtml));
                    parameters.EmailNotificationRequestDelegationTempl2 = parameters.EmailNotificationRequestDelegationTempl2.Replace(ResourceStrings.GetString(86420), EncodeValue(value3, message.IsBodyHtml));
                    // Checked after substitution with IsNullOrEmpty, so a subject that is only
                    // whitespace still replaces the general subject.
                    if (string.IsNullOrEmpty(parameters.EmailNotificationRequestDelegationTemplSubject2) == false)
                    {
                        message.Subject = ReplaceMailTokens(parameters.EmailNotificationRequestDelegationTemplSubject2, detail);
                    }
                    message.Body += ReplaceMailTokens(parameters.EmailNotificationRequestDelegationTempl2, detail, message.IsBodyHtml);
                }
            }
            else if (notificationType == 9)
            {
                string roles = HelpDeskSettings.GetParameterText(HelpDeskSettings.HdApplicationParametersEnumType.EmailNotificationRequestDeputyDelegationRecipientRoles);
                if (roles.Contains(ResourceStrings.GetString(87651)))
                {
                    recipients.Add(ResolveRecipientEmail(detail.Request));
                }

                if (roles.Contains(ResourceStrings.GetString(87677)))
                {
                    recipients.Add(PersonStore.LoadEmail(detail.Request.SolverId));
                }

                if (roles.Contains(ResourceStrings.GetString(87679)))
                {
                    recipients.AddRange(PersonStore.ListManagerEmails(detail.Request.CategoryId));
                }

                if (string.IsNullOrWhiteSpace(parameters.EmailNotificationRequestDeputyDelegationTempl2) == false)
                {
                    // This type uses only value1, in the placeholder the delegation branch fills
                    // with value3.
                    parameters.EmailNotificationRequestDeputyDelegationTemplSubject2 = parameters.EmailNotificationRequestDeputyDelegationTemplSubject2.Replace(ResourceStrings.GetString(86420), value1);
                    parameters.EmailNotificationRequestDeputyDelegationTempl2 = parameters.EmailNotificationRequestDeputyDelegationTempl2.Replace(ResourceStrings.GetString(86420), EncodeValue(value1, message.IsBodyHtml));
                    if (string.IsNullOrWhiteSpace(parameters.EmailNotificationRequestDeputyDelegationTemplSubject2) == false)
                    {
                        message.Subject = ReplaceMailTokens(parameters.EmailNotificationRequestDeputyDelegationTemplSubject2, detail);
                    }
                    message.Body += ReplaceMailTokens(parameters.EmailNotificationRequestDeputyDelegationTempl2, detail, message.IsBodyHtml);
                }
            }
            else if (notificationType == 5)
            {
                string roles = HelpDeskSettings.GetParameterText(HelpDeskSettings.HdApplicationParametersEnumType.EmailNotificationNoteAdditionRecipientRoles);
                // value2 carries a person id. TextUtil.ParseInt gets -1 as its fallback, and the
                // e-mail for the resulting id is added.
                if (roles.Contains(ResourceStrings.GetString(87789)))
                {
                    if (string.IsNullOrWhiteSpace(value2) == false)
                    {
                        recipients.Add(PersonStore.LoadEmail(TextUtil.ParseInt(value2, -1)));
                    }
                }

                if (roles.Contains(ResourceStrings.GetString(86864)))
                {
                    int? authorId = null;
                    if (string.IsNullOrWhiteSpace(value2) == false)
                    {
                        // Convert.ToInt32 throws on non-numeric text; that exception reaches the
                        // outer catch, where it is logged and rethrown.
                        authorId = Convert.ToInt32(value2);
                    }

                    // A note by the solver goes to the requester side through
                    // ResolveRecipientEmail, and a note by the requester or customer goes to the
                    // solver. Any other author adds nobody here. With value2 blank, authorId stays
                    // null, so a request without a solver matches the first test because two null
                    // nullable ints compare equal.
                    if (authorId == detail.Request.SolverId)
                    {
                        recipients.Add(ResolveRecipientEmail(detail.Request));
                    }
                    else if (authorId == detail.Request.RequesterId || authorId == detail.Request.CustomerId)
                    {
                        recipients.Add(PersonStore.LoadEmail(detail.Request.SolverId));
                    }
                }

                if (roles.Contains(ResourceStrings.GetString(87679)))
                {
                    recipients.AddRange(PersonStore.ListManagerEmails(detail.Request.CategoryId));
                }

                // Trim runs before the blank test, so this setting must be non-null; a null would
                // throw inside the try.
                if (string.IsNullOrWhiteSpace(parameters.EmailNotificationNoteAdditionTempl2.Trim()) == false)
                {
                    parameters.EmailNotificationNoteAdditionTemplSubject2 = parameters.EmailNotificationNoteAdditionTemplSubject2.Replace(ResourceStrings.GetString(86908), value1);
                    parameters.EmailNotificationNoteAdditionTempl2 = parameters.EmailNotificationNoteAdditionTempl2.Replace(ResourceStrings.GetString(86908), EncodeValue(value1, message.IsBodyHtml));
                    if (string.IsNullOrEmpty(parameters.EmailNotificationNoteAdditionTemplSubject2) == false)
                    {
                        message.Subject = ReplaceMailTokens(parameters.EmailNotificationNoteAdditionTemplSubject2, detail);
                    }
                    message.Body += ReplaceMailTokens(parameters.EmailNotificationNoteAdditionTempl2, detail, message.IsBodyHtml);
                }
            }
            else if (notificationType == 6)
            {
                if (string.IsNullOrWhiteSpace(value1) == false)
                {
                    // Recipients come straight from value1, split on a single separator character,
                    // and no role setting is consulted for this type.
                    recipients.AddRange(value1.Split(new char[] { (char)IntConstants.Value(78) }));
                }

                if (string.IsNullOrWhiteSpace(parameters.EmailNotificationRequestAssignTimeoutTempl2.Trim()) == false)
                {
                    parameters.EmailNotificationRequestAssignTimeoutTemplSubject2 = parameters.EmailNotificationRequestAssignTimeoutTemplSubject2.Replace(ResourceStrings.GetString(86713), value2);
                    parameters.EmailNotificationRequestAssignTimeoutTemplSubject2 = parameters.EmailNotificationRequestAssignTimeoutTemplSubject2.Replace(ResourceStrings.GetString(86736), value3);
                    parameters.EmailNotificationRequestAssignTimeoutTempl2 = parameters.EmailNotificationRequestAssignTimeoutTempl2.Replace(ResourceStrings.GetString(86713), EncodeValue(value2, message.IsBodyHtml));
                    parameters.EmailNotificationRequestAssignTimeoutTempl2 = parameters.EmailNotificationRequestAssignTimeoutTempl2.Replace(ResourceStrings.GetString(86736), EncodeValue(value3, message.IsBodyHtml));
                    if (string.IsNullOrEmpty(parameters.EmailNotificationRequestAssignTimeoutTemplSubject2) == false)
                    {
                        message.Subject = ReplaceMailTokens(parameters.EmailNotificationRequestAssignTimeoutTemplSubject2, detail);
                    }
                    // Unlike the earlier types, the template replaces the whole body instead of
                    // being appended. Only value2 and value3 are substituted into it, and request
                    // tokens in the body are left unreplaced.
                    message.Body = parameters.EmailNotificationRequestAssignTimeoutTempl2;
                }
                // A resource suffix is added to the link for this type whether or not a template
                // is configured.
                applicationUrl += ResourceStrings.GetString(86778);
            }
            else if (notificationType == IntConstants.Value(9))
            {
                if (string.IsNullOrWhiteSpace(value1) == false)
                {
                    recipients.AddRange(value1.Split(new char[] { (char)IntConstants.Value(78) }));
                }

                if (string.IsNullOrWhiteSpace(parameters.EmailNotificationRequestCloseTimeoutTempl2.Trim()) == false)
                {
                    parameters.EmailNotificationRequestCloseTimeoutTemplSubject2 = parameters.EmailNotificationRequestCloseTimeoutTemplSubject2.Replace(ResourceStrings.GetString(86713), value2);
                    parameters.EmailNotificationRequestCloseTimeoutTemplSubject2 = parameters.EmailNotificationRequestCloseTimeoutTemplSubject2.Replace(ResourceStrings.GetString(86736), value3);
                    parameters.EmailNotificationRequestCloseTimeoutTempl2 = parameters.EmailNotificationRequestCloseTimeoutTempl2.Replace(ResourceStrings.GetString(86713), EncodeValue(value2, message.IsBodyHtml));
                    parameters.EmailNotificationRequestCloseTimeoutTempl2 = parameters.EmailNotificationRequestCloseTimeoutTempl2.Replace(ResourceStrings.GetString(86736), EncodeValue(value3, message.IsBodyHtml));
                    if (string.IsNullOrEmpty(parameters.EmailNotificationRequestCloseTimeoutTemplSubject2) == false)
                    {
                        message.Subject = ReplaceMailTokens(parameters.EmailNotificationRequestCloseTimeoutTemplSubject2, detail);
                    }
                    // As with the assignment timeout, the body is replaced whole, with only value2
                    // and value3 substituted.
                    message.Body = parameters.EmailNotificationRequestCloseTimeoutTempl2;
                }
                // This type adds a different link suffix.
                applicationUrl += ResourceStrings.GetString(86588);
            }

            // An empty list means no configured role matched or the type has no branch.
            if (recipients.Count == 0)
            {
                ConfigStore.logger.LogWarning(ResourceStrings.GetString(85390));
                return false;
            }

            // Distinct compares exact strings, so entries that differ only in case or surrounding
            // spaces both get past this step; entries are trimmed only when added.
            List<string> recipientsList = recipients.Distinct().ToList<string>();
            message.To.Clear();
            foreach (string item in recipientsList)
            {
                // Invalid entries, including the empty strings from ResolveRecipientEmail, are
                // skipped, and each one logs its own warning.
                if (IsValidEmailAddress(item) == true)
                {
                    message.To.Add(item.Trim());
                }
            }

            // Reached when every entry failed validation.
            if (message.To.Count == 0)
            {
                ConfigStore.logger.LogWarning(ResourceStrings.GetString(85425));
                return false;
            }

            // Two newline texts are appended first so they are converted along with the rest of
            // the body in the next step.
            message.Body = string.Concat(message.Body, newLine, newLine);
            if (message.IsBodyHtml)
            {
                // Newlines in the subject and body become HTML breaks. The link is then added as
                // resource fragments with the URL placed twice among them.
                message.Subject = message.Subject.Replace(newLine, htmlBreak);
                message.Body = message.Body.Replace(newLine, htmlBreak);
                message.Body = string.Concat(new string[]
                {
                    message.Body,
                    ResourceStrings.GetString(85492),
                    applicationUrl,
                    ResourceStrings.GetString(85252),
                    applicationUrl,
                    ResourceStrings.GetString(85275),
                    htmlBreak
                });
            }
            else
            {
                // Plain-text form: newlines become the plain line break and the bare URL follows
                // the body.
                message.Subject = message.Subject.Replace(newLine, lineBreak);
                message.Body = message.Body.Replace(newLine, lineBreak);
                message.Body = string.Concat(message.Body, applicationUrl, lineBreak);
            }

            // Send failures are caught inside SendSmtpMessage and come back as false, so they
            // never reach the catch below.
            return SendSmtpMessage(parameters, message);
        }
        catch (Exception ex)
        {
            // Logs the error, then the SMTP server, port, SSL flag and user name but not the
            // password, and rethrows so the caller sees the original exception.
            ConfigStore.logger.LogError(string.Concat(ResourceStrings.GetString(85309), ex.Message, ResourceStrings.GetString(85367)));
            ConfigStore.logger.LogError(string.Format(ResourceStrings.GetString(85125), new object[]
            {
                parameters.SmtpServerName,
                parameters.SmtpServerPort,
                parameters.SmtpUseSsl,
                parameters.SmtpServerUserName
            }));
            throw;
        }
        finally
        {
            // Runs on every exit; message is null only when the failure came before it was built.
            message?.Dispose();
        }
    }

    /// <summary>
    /// Sends the message through the configured SMTP server.
    /// </summary>
    /// <param name="parameters">The application parameters with the SMTP settings.</param>
    /// <param name="message">The message to send.</param>
    /// <returns>True if the message was sent, false otherwise</returns>
    public static bool SendSmtpMessage(HelpDeskSettings.ApplicationParameters parameters, MailMessage message)
    {
        // A new client is built for each call from the stored SMTP settings, with explicit
        // credentials and network delivery.
        SmtpClient client = new SmtpClient(parameters.SmtpServerName, parameters.SmtpServerPort)
        {
            Credentials = new NetworkCredential(parameters.SmtpServerUserName, parameters.SmtpServerPassword),
            EnableSsl = parameters.SmtpUseSsl,
            DeliveryMethod = SmtpDeliveryMethod.Network
        };

        try
        {
            // Send is synchronous and blocks until the server accepts the message or an exception
            // is thrown.
            client.Send(message);
            return true;
        }
        catch (Exception ex)
        {
            // Any send exception is logged with the message subject and the error text, and is
            // reported as false instead of being thrown.
            ConfigStore.logger.LogError(string.Concat(new string[]
            {
                ResourceStrings.GetString(82106),
                message.Subject,
                ResourceStrings.GetString(82147),
                ex.Message,
                ResourceStrings.GetString(82167)
            }));
            return false;
        }
        finally
        {
            // Only the client is disposed here; the message stays owned by the caller, which
            // disposes it itself.
            client.Dispose();
        }
    }
}

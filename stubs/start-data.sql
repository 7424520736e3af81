-- First data of a try with stubs/start.sh (loaded after src/Database/HelpDesk.sql into a new stand-in data file): the
-- notification settings pointing at the local SMTP server of stubs/services.sh, and the category of mails without a tag.
INSERT INTO TApplicationParam (ID, OpyId, Category, Name, Value) VALUES
 (1, 1, 'HelpDesk', 'SMTPServerName', '127.0.0.1'),
 (2, 1, 'HelpDesk', 'SMTPServerPort', '10025'),
 (3, 1, 'HelpDesk', 'SMTPUseSsl', 'N'),
 (4, 1, 'HelpDesk', 'EmailAddressFrom', 'helpdesk@localhost'),
 (5, 1, 'HelpDesk', 'EmailNotificationSubject', 'Request [RequestId]: [Subject]'),
 (6, 1, 'HelpDesk', 'EmailNotificationBody', '[Description]'),
 (7, 1, 'HelpDesk', 'EmailNotificationNewRequestRecipientRoles', 'R')
GO
INSERT INTO THDRequestCategory (ID, OpyId, Name, Title, Code, Active, Visible) VALUES (1, 1, 'Mail', 'Mail', 'MAIL', 'Y', 'Y')
GO

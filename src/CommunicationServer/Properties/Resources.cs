/*
 * Exposes the program's embedded resources as typed static properties. A ResourceManager is built
 * on first use over the "Project.Properties.Resources" set in this assembly and then reused. Each
 * property asks it for one fixed key, passing the shared culture value, and casts the result to
 * Icon, Bitmap or string. Setting Culture changes every lookup made afterward; leaving it null
 * makes the manager resolve keys against the current thread's UI culture. Properties do not depend
 * on each other and can be read in any order; the first one read, of any kind, creates the
 * manager.
 */
using System.Reflection;
using System.Resources;
using System.Globalization;
using System.ComponentModel;

namespace Project.Properties
{
        /// <summary>
        /// Holds only static members; the empty internal constructor is never needed to reach any
        /// property.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        internal sealed class Resources
    {
        /// <summary>
        /// Stays null until Manager is first read, then holds the single manager every property
        /// uses.
        /// </summary>
        private static global::System.Resources.ResourceManager resourceMan;
            /// <summary>
            /// Null until Culture is assigned; every lookup below passes it, so null means the
            /// current UI culture applies.
            /// </summary>
            private static global::System.Globalization.CultureInfo resourceCulture;
            internal Resources()
            {
            }
            /// <summary>
            /// The one route by which every property reaches the resource data.
            /// </summary>
            [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
            internal static global::System.Resources.ResourceManager Manager
            {
                get
                {
                    // Reference comparison avoids any overloaded equality; the manager is built
                    // only while the field is still null.
                    if (object.ReferenceEquals(resourceMan, null))
                    {
                        // The base name must match the embedded resource set's name, or lookups
                        // throw MissingManifestResourceException once the set cannot be found.
                        global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Project.Properties.Resources", typeof(Resources).Assembly);
                        resourceMan = temp;
                    }
                    return resourceMan;
                }
            }
            /// <summary>
            /// A value set here is used by all later property reads, not only by one.
            /// </summary>
            [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
            internal static global::System.Globalization.CultureInfo Culture
            {
                get
                {
                    // Returns null until a culture has been assigned.
                    return resourceCulture;
                }
                set
                {
                    resourceCulture = value;
                }
            }

            /// <summary>
            /// Looks up key "$this.Icon"; a missing key gives null, and a stored non-Icon object
            /// throws InvalidCastException.
            /// </summary>
            internal static global::System.Drawing.Icon MainFormIcon
            {
                get
                {
                    return ((global::System.Drawing.Icon)(Manager.GetObject("$this.Icon", resourceCulture)));
                }
            }

            /// <summary>
            /// Icon stored under "error_icon", resolved through the culture fallback chain down to
            /// the neutral resources.
            /// </summary>
            internal static global::System.Drawing.Icon LocalizedIcon2
            {
                get
                {
                    return ((global::System.Drawing.Icon)(Manager.GetObject("error_icon", resourceCulture)));
                }
            }

            /// <summary>
            /// Reads the object under "dialog_cancel"; UserControl_CheckResult.ShowStatus shows it
            /// when a check passes.
            /// </summary>
            internal static global::System.Drawing.Bitmap CheckSucceededImage
            {
                get
                {
                    // GetObject returns null for an absent key, and a null cast to Bitmap yields
                    // null rather than throwing.
                    object obj = Manager.GetObject("dialog_cancel", resourceCulture);
                    return ((global::System.Drawing.Bitmap)(obj));
                }
            }

            /// <summary>
            /// Bitmap under "dialog_error"; null if no culture in the chain holds that key.
            /// </summary>
            internal static global::System.Drawing.Bitmap LocalizedBitmap2
            {
                get
                {
                    object obj = Manager.GetObject("dialog_error", resourceCulture);
                    return ((global::System.Drawing.Bitmap)(obj));
                }
            }

            /// <summary>
            /// Bitmap under "dialog_ok".
            /// </summary>
            internal static global::System.Drawing.Bitmap LocalizedBitmap3
            {
                get
                {
                    object obj = Manager.GetObject("dialog_ok", resourceCulture);
                    return ((global::System.Drawing.Bitmap)(obj));
                }
            }

            /// <summary>
            /// Bitmap under "dialog_cancel1", a key separate from "dialog_cancel" above.
            /// </summary>
            internal static global::System.Drawing.Bitmap CancelButtonImage
            {
                get
                {
                    object obj = Manager.GetObject("dialog_cancel1", resourceCulture);
                    return ((global::System.Drawing.Bitmap)(obj));
                }
            }

            /// <summary>
            /// Reads "dialog_error1"; ShowStatus displays it when a check fails.
            /// </summary>
            internal static global::System.Drawing.Bitmap CheckFailedImage
            {
                get
                {
                    object obj = Manager.GetObject("dialog_error1", resourceCulture);
                    return ((global::System.Drawing.Bitmap)(obj));
                }
            }

            /// <summary>
            /// Bitmap under "dialog_ok1".
            /// </summary>
            internal static global::System.Drawing.Bitmap OkButtonImage
            {
                get
                {
                    object obj = Manager.GetObject("dialog_ok1", resourceCulture);
                    return ((global::System.Drawing.Bitmap)(obj));
                }
            }

            /// <summary>
            /// String under "AboutForm_label_Copyright_1"; GetString returns null for an absent
            /// key.
            /// </summary>
            internal static string LocalizedString1
            {
                get
                {
                    return Manager.GetString("AboutForm_label_Copyright_1", resourceCulture);
                }
            }

            /// <summary>
            /// String under "AboutForm_label_Copyright_2".
            /// </summary>
            internal static string DetailsLabel
            {
                get
                {
                    return Manager.GetString("AboutForm_label_Copyright_2", resourceCulture);
                }
            }

            /// <summary>
            /// String under "AboutForm_label_ProductName".
            /// </summary>
            internal static string MailProtocolInfoPrefix
            {
                get
                {
                    return Manager.GetString("AboutForm_label_ProductName", resourceCulture);
                }
            }

            /// <summary>
            /// String under "AboutForm_label_ProductVersion".
            /// </summary>
            internal static string DatabaseTestFailed
            {
                get
                {
                    return Manager.GetString("AboutForm_label_ProductVersion", resourceCulture);
                }
            }

            /// <summary>
            /// String under "AboutForm_label_Title".
            /// </summary>
            internal static string DatabaseTestSucceeded
            {
                get
                {
                    return Manager.GetString("AboutForm_label_Title", resourceCulture);
                }
            }

            /// <summary>
            /// String under "AboutForm_label_Trademark".
            /// </summary>
            internal static string LocalizedString6
            {
                get
                {
                    return Manager.GetString("AboutForm_label_Trademark", resourceCulture);
                }
            }

            /// <summary>
            /// String under "BarcodeForm_ArgumentForm".
            /// </summary>
            internal static string LocalizedString7
            {
                get
                {
                    return Manager.GetString("BarcodeForm_ArgumentForm", resourceCulture);
                }
            }

            /// <summary>
            /// String under "BarcodeForm_btn_Cancel".
            /// </summary>
            internal static string LocalizedString8
            {
                get
                {
                    return Manager.GetString("BarcodeForm_btn_Cancel", resourceCulture);
                }
            }

            /// <summary>
            /// String under "BarcodeForm_btn_Ok".
            /// </summary>
            internal static string LocalizedString9
            {
                get
                {
                    return Manager.GetString("BarcodeForm_btn_Ok", resourceCulture);
                }
            }

            /// <summary>
            /// String under "BarcodeForm_btn_reusingOfPrinted".
            /// </summary>
            internal static string LocalizedString10
            {
                get
                {
                    return Manager.GetString("BarcodeForm_btn_reusingOfPrinted", resourceCulture);
                }
            }

            /// <summary>
            /// String under "BarcodeForm_gb_Parameter".
            /// </summary>
            internal static string MailboxTestFailed
            {
                get
                {
                    return Manager.GetString("BarcodeForm_gb_Parameter", resourceCulture);
                }
            }

            /// <summary>
            /// String under "BarcodeForm_gb_PrintedData".
            /// </summary>
            internal static string MailboxTestSucceeded
            {
                get
                {
                    return Manager.GetString("BarcodeForm_gb_PrintedData", resourceCulture);
                }
            }

            /// <summary>
            /// String under "BarcodeForm_label2_CopyCount".
            /// </summary>
            internal static string FolderTestFailed
            {
                get
                {
                    return Manager.GetString("BarcodeForm_label2_CopyCount", resourceCulture);
                }
            }

            /// <summary>
            /// String under "BarcodeForm_label2_labelType".
            /// </summary>
            internal static string FolderTestSucceeded
            {
                get
                {
                    return Manager.GetString("BarcodeForm_label2_labelType", resourceCulture);
                }
            }

            /// <summary>
            /// String under "BarcodeForm_labelForm".
            /// </summary>
            internal static string LocalizedString15
            {
                get
                {
                    return Manager.GetString("BarcodeForm_labelForm", resourceCulture);
                }
            }

            /// <summary>
            /// Bitmap under "btnAddFtp"; a stored string under that key would throw
            /// InvalidCastException here.
            /// </summary>
            internal static global::System.Drawing.Bitmap DatabaseTabImage
            {
                get
                {
                    object obj = Manager.GetObject("btnAddFtp", resourceCulture);
                    return ((global::System.Drawing.Bitmap)(obj));
                }
            }

            /// <summary>
            /// String under "BtnAddFtp_ToolTip", a different key from the bitmap's "btnAddFtp".
            /// </summary>
            internal static string DatabaseConnectionFailed
            {
                get
                {
                    return Manager.GetString("BtnAddFtp_ToolTip", resourceCulture);
                }
            }

            /// <summary>
            /// String under "btnAdditionalRoles_Text".
            /// </summary>
            internal static string ReadingMailbox
            {
                get
                {
                    return Manager.GetString("btnAdditionalRoles_Text", resourceCulture);
                }
            }

            /// <summary>
            /// String under "btnAssemblyReferences_Text".
            /// </summary>
            internal static string MailServerConnectionFailed
            {
                get
                {
                    return Manager.GetString("btnAssemblyReferences_Text", resourceCulture);
                }
            }

            /// <summary>
            /// String under "btnCancelSave_Text".
            /// </summary>
            internal static string MailboxCountAndSize
            {
                get
                {
                    return Manager.GetString("btnCancelSave_Text", resourceCulture);
                }
            }

            /// <summary>
            /// String under "btnOk_Text".
            /// </summary>
            internal static string LocalizedString20
            {
                get
                {
                    return Manager.GetString("btnOk_Text", resourceCulture);
                }
            }

            /// <summary>
            /// String under "btnSaveChanges_Text".
            /// </summary>
            internal static string MailboxRead
            {
                get
                {
                    return Manager.GetString("btnSaveChanges_Text", resourceCulture);
                }
            }

            /// <summary>
            /// String under "Button_btnAdd_Text".
            /// </summary>
            internal static string LocalizedString22
            {
                get
                {
                    return Manager.GetString("Button_btnAdd_Text", resourceCulture);
                }
            }

            /// <summary>
            /// Bitmap under "btnClearCRs".
            /// </summary>
            internal static global::System.Drawing.Bitmap LocalizedBitmap8
            {
                get
                {
                    object obj = Manager.GetObject("btnClearCRs", resourceCulture);
                    return ((global::System.Drawing.Bitmap)(obj));
                }
            }

            /// <summary>
            /// Bitmap under "btnClearLog".
            /// </summary>
            internal static global::System.Drawing.Bitmap LocalizedBitmap9
            {
                get
                {
                    object obj = Manager.GetObject("btnClearLog", resourceCulture);
                    return ((global::System.Drawing.Bitmap)(obj));
                }
            }

            /// <summary>
            /// String under "BtnClearLog_ToolTip"; key lookup is case-sensitive by default, so this
            /// differs from "btnClearLog".
            /// </summary>
            internal static string FileCannotBeWritten
            {
                get
                {
                    return Manager.GetString("BtnClearLog_ToolTip", resourceCulture);
                }
            }

            /// <summary>
            /// String under "Button_btnDelete_Text".
            /// </summary>
            internal static string AttachmentCopyFailed
            {
                get
                {
                    return Manager.GetString("Button_btnDelete_Text", resourceCulture);
                }
            }

            /// <summary>
            /// Bitmap under "btn_loop_stop".
            /// </summary>
            internal static global::System.Drawing.Bitmap StopImage
            {
                get
                {
                    object obj = Manager.GetObject("btn_loop_stop", resourceCulture);
                    return ((global::System.Drawing.Bitmap)(obj));
                }
            }

            /// <summary>
            /// Bitmap under "Button_btnDelete_Image".
            /// </summary>
            internal static global::System.Drawing.Bitmap LocalizedBitmap11
            {
                get
                {
                    object obj = Manager.GetObject("Button_btnDelete_Image", resourceCulture);
                    return ((global::System.Drawing.Bitmap)(obj));
                }
            }

            /// <summary>
            /// Bitmap under "btn_loop_start".
            /// </summary>
            internal static global::System.Drawing.Bitmap StartImage
            {
                get
                {
                    object obj = Manager.GetObject("btn_loop_start", resourceCulture);
                    return ((global::System.Drawing.Bitmap)(obj));
                }
            }

            /// <summary>
            /// Bitmap under "Button_btnEdit_Image".
            /// </summary>
            internal static global::System.Drawing.Bitmap LocalizedBitmap13
            {
                get
                {
                    object obj = Manager.GetObject("Button_btnEdit_Image", resourceCulture);
                    return ((global::System.Drawing.Bitmap)(obj));
                }
            }

            /// <summary>
            /// Bitmap under "btnEditFtp".
            /// </summary>
            internal static global::System.Drawing.Bitmap BrowseFolderImage
            {
                get
                {
                    object obj = Manager.GetObject("btnEditFtp", resourceCulture);
                    return ((global::System.Drawing.Bitmap)(obj));
                }
            }

            /// <summary>
            /// Bitmap under "btnEditSocket".
            /// </summary>
            internal static global::System.Drawing.Bitmap LocalizedBitmap15
            {
                get
                {
                    object obj = Manager.GetObject("btnEditSocket", resourceCulture);
                    return ((global::System.Drawing.Bitmap)(obj));
                }
            }

            /// <summary>
            /// Bitmap under "btnInfo".
            /// </summary>
            internal static global::System.Drawing.Bitmap LocalizedBitmap16
            {
                get
                {
                    object obj = Manager.GetObject("btnInfo", resourceCulture);
                    return ((global::System.Drawing.Bitmap)(obj));
                }
            }

            /// <summary>
            /// String under "btnOpenFolDRUKCOUNTERFile_Text".
            /// </summary>
            internal static string LocalizedString25
            {
                get
                {
                    return Manager.GetString("btnOpenFolDRUKCOUNTERFile_Text", resourceCulture);
                }
            }

            /// <summary>
            /// String under "btnOpenPrintCounterFile_Text".
            /// </summary>
            internal static string LocalizedString26
            {
                get
                {
                    return Manager.GetString("btnOpenPrintCounterFile_Text", resourceCulture);
                }
            }

            /// <summary>
            /// Bitmap under "btnOpenSettingsFile".
            /// </summary>
            internal static global::System.Drawing.Bitmap SettingsImage
            {
                get
                {
                    object obj = Manager.GetObject("btnOpenSettingsFile", resourceCulture);
                    return ((global::System.Drawing.Bitmap)(obj));
                }
            }

            /// <summary>
            /// Bitmap under "btnReadLogCustom3".
            /// </summary>
            internal static global::System.Drawing.Bitmap FolderTabImage
            {
                get
                {
                    object obj = Manager.GetObject("btnReadLogCustom3", resourceCulture);
                    return ((global::System.Drawing.Bitmap)(obj));
                }
            }

            /// <summary>
            /// Bitmap under "btnReadLogCustom2".
            /// </summary>
            internal static global::System.Drawing.Bitmap LocalizedBitmap19
            {
                get
                {
                    object obj = Manager.GetObject("btnReadLogCustom2", resourceCulture);
                    return ((global::System.Drawing.Bitmap)(obj));
                }
            }

            /// <summary>
            /// Bitmap under "btnReadLogCustom1".
            /// </summary>
            internal static global::System.Drawing.Bitmap LocalizedBitmap20
            {
                get
                {
                    object obj = Manager.GetObject("btnReadLogCustom1", resourceCulture);
                    return ((global::System.Drawing.Bitmap)(obj));
                }
            }

            /// <summary>
            /// Bitmap under "Button_btnReportPrint_Image".
            /// </summary>
            internal static global::System.Drawing.Bitmap MailTabImage
            {
                get
                {
                    object obj = Manager.GetObject("Button_btnReportPrint_Image", resourceCulture);
                    return ((global::System.Drawing.Bitmap)(obj));
                }
            }

            /// <summary>
            /// String under "ButtonExample_Text".
            /// </summary>
            internal static string LocalizedString27
            {
                get
                {
                    return Manager.GetString("ButtonExample_Text", resourceCulture);
                }
            }

            /// <summary>
            /// String under "buttonStopService_Text".
            /// </summary>
            internal static string LocalizedString28
            {
                get
                {
                    return Manager.GetString("buttonStopService_Text", resourceCulture);
                }
            }

            /// <summary>
            /// String under "buttonStopUI_Text".
            /// </summary>
            internal static string LocalizedString29
            {
                get
                {
                    return Manager.GetString("buttonStopUI_Text", resourceCulture);
                }
            }

            /// <summary>
            /// String under "check_FilesExist0"; the keys ending 0, 1 and 2 are fetched by three
            /// separate properties.
            /// </summary>
            internal static string LocalizedString30
            {
                get
                {
                    return Manager.GetString("check_FilesExist0", resourceCulture);
                }
            }

            /// <summary>
            /// String under "check_FilesExist1".
            /// </summary>
            internal static string LocalizedString31
            {
                get
                {
                    return Manager.GetString("check_FilesExist1", resourceCulture);
                }
            }

            /// <summary>
            /// String under "check_FilesExist2".
            /// </summary>
            internal static string LocalizedString32
            {
                get
                {
                    return Manager.GetString("check_FilesExist2", resourceCulture);
                }
            }

            /// <summary>
            /// String under "CheckResult_Error_SettingsIsEmpty".
            /// </summary>
            internal static string LocalizedString33
            {
                get
                {
                    return Manager.GetString("CheckResult_Error_SettingsIsEmpty", resourceCulture);
                }
            }

            /// <summary>
            /// String under "chksignalReplyFilesCreate".
            /// </summary>
            internal static string LocalizedString34
            {
                get
                {
                    return Manager.GetString("chksignalReplyFilesCreate", resourceCulture);
                }
            }

            /// <summary>
            /// String under "chksignalReplyFilesInProcess".
            /// </summary>
            internal static string LocalizedString35
            {
                get
                {
                    return Manager.GetString("chksignalReplyFilesInProcess", resourceCulture);
                }
            }

            /// <summary>
            /// Bitmap under "UserControl_Logger_btnClose".
            /// </summary>
            internal static global::System.Drawing.Bitmap LocalizedBitmap22
            {
                get
                {
                    object obj = Manager.GetObject("UserControl_Logger_btnClose", resourceCulture);
                    return ((global::System.Drawing.Bitmap)(obj));
                }
            }

            /// <summary>
            /// Bitmap under "UserControl_Logger_btnMin".
            /// </summary>
            internal static global::System.Drawing.Bitmap LocalizedBitmap23
            {
                get
                {
                    object obj = Manager.GetObject("UserControl_Logger_btnMin", resourceCulture);
                    return ((global::System.Drawing.Bitmap)(obj));
                }
            }

            /// <summary>
            /// String under "chksignalReplyFilesOut".
            /// </summary>
            internal static string LocalizedString36
            {
                get
                {
                    return Manager.GetString("chksignalReplyFilesOut", resourceCulture);
                }
            }

            /// <summary>
            /// String under "CollectorForm_ClearCRs_About".
            /// </summary>
            internal static string SendingReminders
            {
                get
                {
                    return Manager.GetString("CollectorForm_ClearCRs_About", resourceCulture);
                }
            }

            /// <summary>
            /// Bitmap under "Ico_EvrezaMiniicon64"; it is cast to Bitmap, not Icon, so the stored
            /// object must be a bitmap.
            /// </summary>
            internal static global::System.Drawing.Bitmap LocalizedBitmap24
            {
                get
                {
                    object obj = Manager.GetObject("Ico_EvrezaMiniicon64", resourceCulture);
                    return ((global::System.Drawing.Bitmap)(obj));
                }
            }

            /// <summary>
            /// String under "CollectorForm_ClearCRs_IsPathEmpty".
            /// </summary>
            internal static string DeputyPeriodOverNote
            {
                get
                {
                    return Manager.GetString("CollectorForm_ClearCRs_IsPathEmpty", resourceCulture);
                }
            }

            /// <summary>
            /// String under "CollectorForm_ClearLog_About".
            /// </summary>
            internal static string CheckingDeputies
            {
                get
                {
                    return Manager.GetString("CollectorForm_ClearLog_About", resourceCulture);
                }
            }

            /// <summary>
            /// String under "CollectorForm_Services_empty".
            /// </summary>
            internal static string SolverAbsentNote
            {
                get
                {
                    return Manager.GetString("CollectorForm_Services_empty", resourceCulture);
                }
            }

            /// <summary>
            /// Bitmap under "UserControl_Logger_btnClose1", separate from the
            /// "UserControl_Logger_btnClose" key.
            /// </summary>
            internal static global::System.Drawing.Bitmap LocalizedBitmap25
            {
                get
                {
                    object obj = Manager.GetObject("UserControl_Logger_btnClose1", resourceCulture);
                    return ((global::System.Drawing.Bitmap)(obj));
                }
            }

            /// <summary>
            /// String under "CollectorForm_Services_ServiceProcess".
            /// </summary>
            internal static string LocalizedString41
            {
                get
                {
                    return Manager.GetString("CollectorForm_Services_ServiceProcess", resourceCulture);
                }
            }

            /// <summary>
            /// String under "CollectorForm_Settings_Mailing".
            /// </summary>
            internal static string LocalizedString42
            {
                get
                {
                    return Manager.GetString("CollectorForm_Settings_Mailing", resourceCulture);
                }
            }

            /// <summary>
            /// String under "CollectorForm_StartLoop_Info".
            /// </summary>
            internal static string LocalizedString43
            {
                get
                {
                    return Manager.GetString("CollectorForm_StartLoop_Info", resourceCulture);
                }
            }

            /// <summary>
            /// String under "CollectParam_CheckEmptyCells".
            /// </summary>
            internal static string CannotProcessItem
            {
                get
                {
                    return Manager.GetString("CollectParam_CheckEmptyCells", resourceCulture);
                }
            }

            /// <summary>
            /// String under "CollectParam_EditCUser".
            /// </summary>
            internal static string ItemFailed
            {
                get
                {
                    return Manager.GetString("CollectParam_EditCUser", resourceCulture);
                }
            }

            /// <summary>
            /// String under "CollectParam_EditCUserError".
            /// </summary>
            internal static string PleaseCheckItem
            {
                get
                {
                    return Manager.GetString("CollectParam_EditCUserError", resourceCulture);
                }
            }

            /// <summary>
            /// String under "collectParam_EditCUserMsg", whose lowercase first letter must match
            /// the stored key exactly.
            /// </summary>
            internal static string ItemMayBeWrong
            {
                get
                {
                    return Manager.GetString("collectParam_EditCUserMsg", resourceCulture);
                }
            }

            /// <summary>
            /// String under "CollectParam_EditDBConfig".
            /// </summary>
            internal static string FinishedWithWarnings
            {
                get
                {
                    return Manager.GetString("CollectParam_EditDBConfig", resourceCulture);
                }
            }

            /// <summary>
            /// String under "CollectParam_EditDBError".
            /// </summary>
            internal static string ErrorTitle
            {
                get
                {
                    return Manager.GetString("CollectParam_EditDBError", resourceCulture);
                }
            }

            /// <summary>
            /// String under "CollectParam_EditDBFileExist".
            /// </summary>
            internal static string ErrorCodeLabel
            {
                get
                {
                    return Manager.GetString("CollectParam_EditDBFileExist", resourceCulture);
                }
            }

            /// <summary>
            /// String under "CollectParam_EditDBIsSuccessed".
            /// </summary>
            internal static string ErrorTextLabel
            {
                get
                {
                    return Manager.GetString("CollectParam_EditDBIsSuccessed", resourceCulture);
                }
            }

            /// <summary>
            /// String under "CollectParam_EditPrinter".
            /// </summary>
            internal static string ErrorWithItem
            {
                get
                {
                    return Manager.GetString("CollectParam_EditPrinter", resourceCulture);
                }
            }

            /// <summary>
            /// String under "CollectParam_EditPrinterDefault".
            /// </summary>
            internal static string NoticeTitle
            {
                get
                {
                    return Manager.GetString("CollectParam_EditPrinterDefault", resourceCulture);
                }
            }

            /// <summary>
            /// String under "CollectParam_EditPrinterError".
            /// </summary>
            internal static string CannotCopyItem
            {
                get
                {
                    return Manager.GetString("CollectParam_EditPrinterError", resourceCulture);
                }
            }

            /// <summary>
            /// String under "Collector_UI_label_Reprint".
            /// </summary>
            internal static string CannotWriteItem
            {
                get
                {
                    return Manager.GetString("Collector_UI_label_Reprint", resourceCulture);
                }
            }

            /// <summary>
            /// String under "DbConfigForm_btnSaveConfig".
            /// </summary>
            internal static string CannotSaveItem
            {
                get
                {
                    return Manager.GetString("DbConfigForm_btnSaveConfig", resourceCulture);
                }
            }

            /// <summary>
            /// String under "DbConfigForm_btnSaveDBConfig_About".
            /// </summary>
            internal static string ItemMissing
            {
                get
                {
                    return Manager.GetString("DbConfigForm_btnSaveDBConfig_About", resourceCulture);
                }
            }

            /// <summary>
            /// String under "DbConfigForm_btnSaveDBConnection".
            /// </summary>
            internal static string ItemExistsOverwrite
            {
                get
                {
                    return Manager.GetString("DbConfigForm_btnSaveDBConnection", resourceCulture);
                }
            }

            /// <summary>
            /// String under "DbConfigForm_btnTestMails".
            /// </summary>
            internal static string CannotDeleteItem
            {
                get
                {
                    return Manager.GetString("DbConfigForm_btnTestMails", resourceCulture);
                }
            }

            /// <summary>
            /// String under "DbConfigForm_btnTestOracle".
            /// </summary>
            internal static string CannotReadItem
            {
                get
                {
                    return Manager.GetString("DbConfigForm_btnTestOracle", resourceCulture);
                }
            }

            /// <summary>
            /// String under "DbConfigForm_btnTestSQLiTE".
            /// </summary>
            internal static string CannotMoveItem
            {
                get
                {
                    return Manager.GetString("DbConfigForm_btnTestSQLiTE", resourceCulture);
                }
            }

            /// <summary>
            /// String under "DbConfigForm_Error_BlankDBName".
            /// </summary>
            internal static string InvalidPath
            {
                get
                {
                    return Manager.GetString("DbConfigForm_Error_BlankDBName", resourceCulture);
                }
            }

            /// <summary>
            /// String under "DbConfigForm_Error_BlankDBLogin".
            /// </summary>
            internal static string InformationTitle
            {
                get
                {
                    return Manager.GetString("DbConfigForm_Error_BlankDBLogin", resourceCulture);
                }
            }

            /// <summary>
            /// String under "DbConfigForm_Error_BlankDBPassword".
            /// </summary>
            internal static string AlertTitle
            {
                get
                {
                    return Manager.GetString("DbConfigForm_Error_BlankDBPassword", resourceCulture);
                }
            }

            /// <summary>
            /// String under "DbConfigForm_Error_BlankRecieveAdress1", spelled exactly as the stored
            /// key.
            /// </summary>
            internal static string SystemErrorOccurred
            {
                get
                {
                    return Manager.GetString("DbConfigForm_Error_BlankRecieveAdress1", resourceCulture);
                }
            }

            /// <summary>
            /// String under "DbConfigForm_Error_BlankRecieveAdress2".
            /// </summary>
            internal static string ConfirmTitle
            {
                get
                {
                    return Manager.GetString("DbConfigForm_Error_BlankRecieveAdress2", resourceCulture);
                }
            }

            /// <summary>
            /// String under "DbConfigForm_Error_BlankRecieveAdress3".
            /// </summary>
            internal static string ValuesDoNotMatch
            {
                get
                {
                    return Manager.GetString("DbConfigForm_Error_BlankRecieveAdress3", resourceCulture);
                }
            }

            /// <summary>
            /// String under "DbConfigForm_Error_BlankSMTP".
            /// </summary>
            internal static string ErrorDetailsTitle
            {
                get
                {
                    return Manager.GetString("DbConfigForm_Error_BlankSMTP", resourceCulture);
                }
            }

            /// <summary>
            /// String under "DbConfigForm_lbcConfigsScrollType".
            /// </summary>
            internal static string WarningTitle
            {
                get
                {
                    return Manager.GetString("DbConfigForm_lbcConfigsScrollType", resourceCulture);
                }
            }
    }
}

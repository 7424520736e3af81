/*
 * Reads, saves and updates request status records in a database table, and translates numeric
 * status codes 0 to 8 into status texts and back. ReadRecord fills a RequestRecord from a reader
 * row. SaveWithTransaction and UpdateWithTransaction first pass the record through TrimRecord,
 * then build the SQL text by joining resource-string fragments with escaped or quoted field
 * values. The Prepare*Command methods instead build prepared commands whose parameters
 * AddColumnParameters declares and SetParameterValues fills. TryProcessRequest chains the status
 * helpers: it changes a request's status, stores a note and sends a notification.
 */
using System;
using System.Data;
using System.Data.Common;

internal sealed class RequestStatusData : 
		DbHelper 
{
	internal const string TableName = "THDRequestStatus";
	internal static bool Enabled = true;

    internal const string StatusNew = "New";
    internal const string StatusWaiting = "Waiting";
    internal const string StatusProcessed = "Processed";
    internal const string StatusResolved = "Resolved";
    internal const string StatusReopened = "Reopened";
    internal const string StatusRefused = "Refused";
    internal const string StatusCanceled = "Canceled";
    internal const string StatusAccepted = "Accepted";
    internal const string StatusNone = "None";

    #region DAO Members

    /// <summary>
    /// Value type, so methods such as TrimRecord work on a copy and hand it back; callers must use
    /// the returned record, or the changes are lost.
    /// </summary>
    internal struct RequestRecord
	{
		internal DbHelper.OptionsRecord DOStatus;
		internal int RequestId;
		internal int Attempts;
		internal int StatusId;
		internal string Reference;
		internal string Title;
		internal string Comment;
		internal System.Nullable<int> AssigneeId;
		internal string Subject;
		internal string Owner;
		internal string Department;
		internal System.Nullable<int> ClosedBy;
		internal System.Nullable<int> ParentId;

		/// <summary>
		/// Audit fields (CreatedBy, ChangedBy, RowVersion) are filled by ReadRecordFromReader and
		/// passed on when saving; TrimRecord limits the two names to 15 characters.
		/// </summary>
		internal DbHelper.EmailRecord RecordAuditInfo;
	}

	/// <summary>
	/// ReadRecord also starts from this value, so a lookup that finds no row returns exactly what
	/// FillStructFields produced here.
	/// </summary>
	internal static RequestRecord CreateEmptyRecord( bool fillSampleValues = false )
	{ return FillStructFields<RequestRecord>( fillSampleValues ); }

	internal static RequestRecord ReadRecord( int id )
	{
		// The connection and reader opened here are closed together in the finally block, on both
		// success and exception.
		System.Data.Common.DbConnection con = ConnectionFactory.CreateDefaultConnection();
		System.Data.Common.DbDataReader cursor = null;
		RequestRecord result = CreateEmptyRecord();

		try
		{
			cursor = ExecuteReader( 
					BuildSelectById( ResourceStrings.GetString( 76453 ), id ),
					con,
					null,
					true
				 );
			// Only the first row is read. If no row matches the id, the empty record is returned
			// rather than null, so callers can tell a miss only from its field values.
			if ( cursor.Read() )
			{					
				// Integer columns go through GetValueOrNull, while string columns below use
				// ToString on the indexer, which turns a DBNull into an empty string.
				result.RequestId = 
					GetValueOrNull<int>( cursor, ResourceStrings.GetString( 76468 ) );

				result.Attempts = 
					GetValueOrNull<int>( cursor, ResourceStrings.GetString( 74816 ) );

				result.StatusId = 
					GetValueOrNull<int>( cursor, ResourceStrings.GetString( 74797 ) );

				result.Reference = 
					cursor[ ResourceStrings.GetString( 75738 ) ].ToString();

				result.Title = 
					cursor[ ResourceStrings.GetString( 74858 ) ].ToString();

				result.Comment = 
					cursor[ ResourceStrings.GetString( 75705 ) ].ToString();

				result.AssigneeId = 
					GetValueOrNull<System.Nullable<int>>( cursor, ResourceStrings.GetString( 76408 ) );

				result.Subject = 
					cursor[ ResourceStrings.GetString( 74783 ) ].ToString();

				result.Owner = 
					cursor[ ResourceStrings.GetString( 75664 ) ].ToString();

				result.Department = 
					cursor[ ResourceStrings.GetString( 74800 ) ].ToString();

				result.ClosedBy = 
					GetValueOrNull<System.Nullable<int>>( cursor, ResourceStrings.GetString( 76349 ) );

				result.ParentId = 
					GetValueOrNull<System.Nullable<int>>( cursor, ResourceStrings.GetString( 75657 ) );

				result.RecordAuditInfo = ReadRecordFromReader( cursor );
			}
			return result;
		}

		finally
        {         
			// The reader may still be null here if ExecuteReader threw, so
			// CloseReaderAndConnection receives it in that state too.
			CloseReaderAndConnection( con, cursor );
		}		
		
	}

	/// <summary>
	/// Cuts each string to a fixed limit before it is written. Reference and Subject get 1, Title
	/// and Comment IntConstants.Value( 8 ), Owner and Department IntConstants.Value( 6 ); the same
	/// sizes appear on the string parameters in AddColumnParameters.
	/// </summary>
	internal static RequestRecord TrimRecord( RequestRecord dao )
	{
		dao.Reference = TruncateString( dao.Reference, 1 );
		dao.Title = TruncateString( dao.Title, IntConstants.Value( 8 ) );
		dao.Comment = TruncateString( dao.Comment, IntConstants.Value( 8 ) );
		dao.Subject = TruncateString( dao.Subject, 1 );
		dao.Owner = TruncateString( dao.Owner, IntConstants.Value( 6 ) );
		dao.Department = TruncateString( dao.Department, IntConstants.Value( 6 ) );

		dao.RecordAuditInfo.CreatedBy = 
				TruncateString( dao.RecordAuditInfo.CreatedBy, 15 );
		dao.RecordAuditInfo.ChangedBy = 
				TruncateString( dao.RecordAuditInfo.ChangedBy, 15 );
		
		return dao;
	}

	/// <summary>
	/// Declares twelve parameters in a fixed order, six Int32 with size 15 and six strings, then
	/// the audit parameters for the given doStatus. SetParameterValues later assigns values by
	/// parameter name, so each name it looks up must exist on the command. The insert path passes 2
	/// and the update path passes 3.
	/// </summary>
	internal static void AddColumnParameters( 
				System.Data.Common.DbCommand command, 
				int doStatus )
	{
		//-- 1 ==
		command.Parameters.Add(
			CreateParameter( ResourceStrings.GetString( 75529 ), DbType.Int32, 15 ) );

		//-- 2 ==
		command.Parameters.Add(
			CreateParameter( ResourceStrings.GetString( 75469 ), DbType.Int32, 15 ) );

		//-- 3 ==
		command.Parameters.Add(
			CreateParameter( ResourceStrings.GetString( 75598 ), DbType.Int32, 15 ) );

		//-- 4 ==
		command.Parameters.Add(
			CreateParameter( ResourceStrings.GetString( 75559 ), DbType.String, 1 ) );

		//-- 5 ==
		command.Parameters.Add(
			CreateParameter( ResourceStrings.GetString( 75580 ), DbType.String, IntConstants.Value( 8 ) ) );

		//-- 6 ==
		command.Parameters.Add(
			CreateParameter( ResourceStrings.GetString( 75541 ), DbType.String, IntConstants.Value( 8 ) ) );

		//-- 7 ==
		command.Parameters.Add(
			CreateParameter( ResourceStrings.GetString( 75472 ), DbType.Int32, 15 ) );

		//-- 8 ==
		command.Parameters.Add(
			CreateParameter( ResourceStrings.GetString( 75462 ), DbType.String, 1 ) );

		//-- 9 ==
		command.Parameters.Add(
			CreateParameter( ResourceStrings.GetString( 75499 ), DbType.String, IntConstants.Value( 6 ) ) );

		//-- 10 ==
		command.Parameters.Add(
			CreateParameter( ResourceStrings.GetString( 75630 ), DbType.String, IntConstants.Value( 6 ) ) );

		//-- 11 ==
		command.Parameters.Add(
			CreateParameter( ResourceStrings.GetString( 75487 ), DbType.Int32, 15 ) );

		//-- 12 ==
		command.Parameters.Add(
			CreateParameter( ResourceStrings.GetString( 75449 ), DbType.Int32, 15 ) );

		//-- Audit parameters --
		AddParameters( command, doStatus );
	}

	/// <summary>
	/// With doStatus 2 and a RequestId of zero or less, a new id is taken from the counter. Because
	/// dao is a copy, that id reaches only the parameter, not the caller's record.
	/// </summary>
	internal static void SetParameterValues( 
				RequestRecord dao, System.Data.Common.DbCommand command, int doStatus )
	{
		if ( doStatus == 2 && dao.RequestId <= 0 )
		{
			dao.RequestId = DatabaseContext.GetInstance( true )
				.IncrementCounter( ResourceStrings.GetString( 75519 ), "" );
		}

		command.Parameters[ ResourceStrings.GetString( 75278 ) ].Value = 
			NullableIntToDbValue( dao.RequestId );

		// The tenant value comes from GetTenantId, not from the record.
		command.Parameters[ ResourceStrings.GetString( 75304 ) ].Value = 
			NullableIntToDbValue( GetTenantId() );

		command.Parameters[ ResourceStrings.GetString( 74125 ) ].Value = 
			NullableIntToDbValue( dao.StatusId );

		command.Parameters[ ResourceStrings.GetString( 75358 ) ].Value = 
			StringToDbValue( dao.Reference );

		command.Parameters[ ResourceStrings.GetString( 75350 ) ].Value = 
			StringToDbValue( dao.Title );

		command.Parameters[ ResourceStrings.GetString( 74143 ) ].Value = 
			StringToDbValue( dao.Comment );

		command.Parameters[ ResourceStrings.GetString( 75363 ) ].Value = 
			NullableIntToDbValue( dao.AssigneeId );

		command.Parameters[ ResourceStrings.GetString( 75381 ) ].Value = 
			StringToDbValue( dao.Subject );

		command.Parameters[ ResourceStrings.GetString( 75285 ) ].Value = 
			StringToDbValue( dao.Owner );

		command.Parameters[ ResourceStrings.GetString( 75324 ) ].Value = 
			StringToDbValue( dao.Department );

		command.Parameters[ ResourceStrings.GetString( 75338 ) ].Value = 
			NullableIntToDbValue( dao.ClosedBy );

		command.Parameters[ ResourceStrings.GetString( 75319 ) ].Value = 
			NullableIntToDbValue( dao.ParentId );

		// Audit values are filled with the same doStatus that AddColumnParameters used to declare
		// them.
		AddParameterValues( command, doStatus );
	}

	/// <summary>
	/// Runs with no outside connection or transaction.
	/// </summary>
	internal static int Save( RequestRecord dao )
	{
		return SaveWithTransaction( dao, null, null );
	}

	/// <summary>
	/// Returns the request id when exactly one row was written, and -1 otherwise. A RequestId of
	/// zero or less is replaced by the next counter value before the text is built, so the id in
	/// the SQL and the returned id match; a positive id is kept as given.
	/// </summary>
	internal static int SaveWithTransaction( RequestRecord dao, 
					DbConnection existingConn, DbTransaction existingTran )
	{
		//-- Trim String Attribute --
		dao = TrimRecord( dao );

		//-- Read Worksheet code --
		if ( dao.RequestId <= 0 )
		{
			dao.RequestId = DatabaseContext.GetInstance( true )
				.IncrementCounter( ResourceStrings.GetString( 74152 ), "" );
		}		

		// The array order is the statement order, so moving an element changes the SQL. Text
		// values go through EscapeSqlText or QuoteOrNull, and nullable ints through
		// NullableIntToString. The time stamp is UnixTime.UnixSecondsNow() at the moment the text
		// is built.
		string[] dbConcatString = 
			new string[]{			
				ResourceStrings.GetString( 74171 ),
				Environment.NewLine,
				ResourceStrings.GetString( 73889 ),
				string.Format( ResourceStrings.GetString( 73915 ), dao.RequestId, GetTenantId() ),
				string.Format( ResourceStrings.GetString( 73934 ), dao.StatusId ),
				ResourceStrings.GetString( 73926 ),
				EscapeSqlText( dao.Reference ),
				ResourceStrings.GetString( 73922 ),
				QuoteOrNull( dao.Title ),
				ResourceStrings.GetString( 73944 ),
				EscapeSqlText( dao.Comment ),
				ResourceStrings.GetString( 73940 ),
				NullableIntToString( dao.AssigneeId ),
				ResourceStrings.GetString( 73936 ),
				EscapeSqlText( dao.Subject ),
				ResourceStrings.GetString( 73940 ),
				QuoteOrNull( dao.Owner ),
				ResourceStrings.GetString( 73966 ),
				QuoteOrNull( dao.Department ),
				ResourceStrings.GetString( 73966 ),
				string.Format( ResourceStrings.GetString( 73963 ), 
						UnixTime.UnixSecondsNow(),
						GetNullText(),
						FormatNullableDouble( dao.RecordAuditInfo.RowVersion ) ),
				ResourceStrings.GetString( 73975 ),
				NullableIntToString( dao.ClosedBy ),
				ResourceStrings.GetString( 73966 ),
				NullableIntToString( dao.ParentId ),
				ResourceStrings.GetString( 73968 ),
			};
		// Zero rows and more than one row both count as a failed insert.
		if ( ExecuteNonQuery( string.Concat( dbConcatString ), existingConn, existingTran ) == 1 )
			return dao.RequestId;
		else
			return -1;	//-- Insert Failed --
	}

	/// <summary>
	/// Opens the passed connection itself before Prepare, because the command is prepared against a
	/// live connection. The caller keeps ownership of the connection and the returned command.
	/// </summary>
	internal static DbCommand PrepareInsertCommand( 
				DbConnection existingConnect )
	{		
		DbCommand insertCommand = CreateCommand( 
				ResourceStrings.GetString( 73740 ) + Environment.NewLine + 
				ResourceStrings.GetString( 74746 ),
				existingConnect );

		AddColumnParameters( insertCommand, 2 );

		existingConnect.Open();
		insertCommand.Prepare();

		return insertCommand;
	}

	/// <summary>
	/// True only when exactly one row was changed.
	/// </summary>
	internal static bool Update( RequestRecord dao )
	{
		return UpdateWithTransaction( dao, null, null );
	}

	/// <summary>
	/// Trims first, then builds the text like SaveWithTransaction, but with the id and tenant
	/// formatted into the last two fragments, after all column values. Unlike Save, a RequestId of
	/// zero or less is used as it stands.
	/// </summary>
	internal static bool UpdateWithTransaction(
				RequestRecord dao,
				DbConnection existingConn,
				DbTransaction existingTran )
	{
		//-- Trim String Attribute --
		dao = TrimRecord( dao );

		string[] dbConcatString = new string[] {
				ResourceStrings.GetString( 74475 ),
				string.Format( ResourceStrings.GetString( 74254 ), dao.StatusId ),
				ResourceStrings.GetString( 74320 ),
				EscapeSqlText( dao.Reference ),
				ResourceStrings.GetString( 122186 ),
				QuoteOrNull( dao.Title ),
				ResourceStrings.GetString( 122027 ),
				EscapeSqlText( dao.Comment ),
				ResourceStrings.GetString( 122102 ),
				NullableIntToString( dao.AssigneeId ),
				ResourceStrings.GetString( 121877 ),
				EscapeSqlText( dao.Subject ),
				ResourceStrings.GetString( 122810 ),
				QuoteOrNull( dao.Owner ),
				ResourceStrings.GetString( 122820 ),
				QuoteOrNull( dao.Department ),
				ResourceStrings.GetString( 122843 ),
				string.Format( ResourceStrings.GetString( 122836 ),
						UnixTime.UnixSecondsNow(),
						QuoteOrNull( GetNullText() ),
						FormatNullableDouble( dao.RecordAuditInfo.RowVersion ) ),
				ResourceStrings.GetString( 122479 ),
				NullableIntToString( dao.ClosedBy ),
				ResourceStrings.GetString( 122495 ),
				NullableIntToString( dao.ParentId ),
				ResourceStrings.GetString( 121230 ),
				string.Format( ResourceStrings.GetString( 121224 ), dao.RequestId ),
				string.Format( ResourceStrings.GetString( 121259 ), GetTenantId() ),
			};

		return ExecuteNonQuery( string.Concat( dbConcatString ), existingConn, existingTran ) == 1;
	}

	/// <summary>
	/// Same steps as PrepareInsertCommand, with doStatus 3 for the column and audit parameters.
	/// </summary>
	internal static DbCommand PrepareUpdateCommand(
								DbConnection existingConnection )
	{
		DbCommand updateCommand = 
			CreateCommand( ResourceStrings.GetString( 121280 ), existingConnection );

		AddColumnParameters( updateCommand, 3 );

		existingConnection.Open();
		updateCommand.Prepare();

		return updateCommand;
	}

	/// <summary>
	/// Code and title filters are added only when non-blank, and the tenant filter is always added.
	/// Only mode 3 adds the clause built from excludedId; any other mode ignores it. Example: code
	/// "A'B" with a blank title adds only the code filter, containing A''B.
	/// </summary>
	internal static int CountMatching( int mode, int excludedId, string code, string title )
	{
		string sqlState = ResourceStrings.GetString( 119135 );
		if ( !string.IsNullOrWhiteSpace( code ) )
		{
			sqlState = sqlState + ResourceStrings.GetString( 118985 ) + EscapeSqlText( code ) + ResourceStrings.GetString( 118994 );
		}
		if ( !string.IsNullOrWhiteSpace( title ) )
		{
			sqlState = sqlState + ResourceStrings.GetString( 119023 ) + EscapeSqlText( title ) + ResourceStrings.GetString( 118994 );
		}
		sqlState += BuildTenantFilter( "" );
		if ( mode == 3 )
		{
			sqlState += string.Format( ResourceStrings.GetString( 119024 ), excludedId );
		}
		return ExecuteScalarInt( sqlState, null );
	}

	/// <summary>
	/// Codes outside 0 to 8 have no text and give -1 without touching the database; known codes are
	/// looked up with a scalar query.
	/// </summary>
	public static int GetStatusId( int statusCode )
	{
		string statusText = GetRequestStatusCode( statusCode );
		if ( string.IsNullOrWhiteSpace( statusText ) )
		{
			return -1;
		}
		return ExecuteScalarInt( ResourceStrings.GetString( 118847 ) + statusText + ResourceStrings.GetString( 119768 ), null );
	}

	/// <summary>
	/// Returns "" for unknown codes; otherwise it runs a scalar query on the status text.
	/// </summary>
	public static string GetStatusTitle( int statusCode )
	{
		string statusText = GetRequestStatusCode( statusCode );
		if ( string.IsNullOrWhiteSpace( statusText ) )
		{
			return "";
		}
		return ExecuteScalarString( ResourceStrings.GetString( 119765 ) + statusText + ResourceStrings.GetString( 119668 ), null, null );
	}

	//-- Doubles the single quotes of a value placed inside a SQL text literal --
	private static string EscapeSqlText( string value )
	{
		// null passes through unchanged; for example It's becomes It''s.
		return value == null ? null : value.Replace( "'", "''" );
	}

	/// <summary>
	/// Each code 0 to 8 maps to one resource text. Any other value, including negatives, gives "",
	/// which GetStatusId and GetStatusTitle treat as unknown.
	/// </summary>
	internal static string GetRequestStatusCode( int statusCode )
	{
		switch( statusCode )
		{
			case 1:
				return ResourceStrings.GetString( 130371 );

			case 2:
				return ResourceStrings.GetString( 130399 );

			case 3:
				return ResourceStrings.GetString( 130391 );

			case 4:
				return ResourceStrings.GetString( 130409 );

			case 5:
				return ResourceStrings.GetString( 130400 );

			case 6:
				return ResourceStrings.GetString( 130427 );

			case 7:
				return ResourceStrings.GetString( 130419 );

			case 8:
				return ResourceStrings.GetString( 130186 );

			case 0:
				return ResourceStrings.GetString( 130205 );

			default:
				return "";
		}
	}

	//-- Convert a request status name to its status code; 0 when unknown --
	internal static int ParseStatusCode( string requestStatusCode )
	{
        // The == comparisons are exact and case-sensitive. They run from code 1 to 8, and the
        // first match wins. A null input and an unmatched text both give 0.
        string tempCode = requestStatusCode;
		if( tempCode == null )
		{
			return 0;
		}

		if ( tempCode == ResourceStrings.GetString( 130200 ) )
		{
			return 1;
		}
		if ( tempCode == ResourceStrings.GetString( 130196 ) )
		{
			return 2;
		}
		if ( tempCode == ResourceStrings.GetString( 130212 ) )
		{
			return 3;
		}
		if ( tempCode == ResourceStrings.GetString( 130238 ) )
		{
			return 4;
		}
		if ( tempCode == ResourceStrings.GetString( 130225 ) )
		{
			return 5;
		}
		if ( tempCode == ResourceStrings.GetString( 130220 ) )
		{
			return 6;
		}
		if ( tempCode == ResourceStrings.GetString( 130248 ) )
		{
			return 7;
		}
		if ( tempCode == ResourceStrings.GetString( 130243 ) )
		{
			return 8;
		}
		
		return 0;
	}

	/// <summary>
	/// Joins the texts for codes 1, 2, 3 and 5 with one separator fragment between them, and wraps
	/// the whole list in another fragment at each end.
	/// </summary>
	public static string BuildStatusList()
	{
		string[] str = {	
                        ResourceStrings.GetString( 128804 ), GetRequestStatusCode( 1 ), ResourceStrings.GetString( 128849 ),
                        GetRequestStatusCode( 2 ), ResourceStrings.GetString( 128849 ),
                        GetRequestStatusCode( 3 ), ResourceStrings.GetString( 128849 ),
                        GetRequestStatusCode( 5 ), ResourceStrings.GetString( 128804 )
		               };
		return string.Concat(str);
	}

	//-- Get the status code that was kept in the status history --
	public static int LoadRequestStatusCode( int requestId )
	{
		// A scalar result that matches no status text, or is null, comes back as 0.
		return ParseStatusCode( ExecuteScalarString(
							String.Format( ResourceStrings.GetString( 119665 ), requestId ), null, null ) );
	}
	
	/// <summary>
	/// Codes 4, 6, 7 and 8 count as closed; every other value, including 0 and unknown codes, does
	/// not.
	/// </summary>
	public static bool IsStatusClosed( int statusCode )
	{
		if ( ( statusCode == 4 ) ||
			( statusCode == 8 ) ||
			( statusCode == 6 ) ||
			( statusCode == 7 ) )
		{
			return true;
		}
		return false;
	}

	public static bool IsRequestClosed( int requestId )
	{
		// A request whose stored status text is unknown parses to 0 and so reports as not closed.
		return IsStatusClosed( LoadRequestStatusCode( requestId ) );
	}

	/// <summary>
	/// Sums the time spent in status code 2 across the history rows, taken in the order the query
	/// returns them, then divides by IntConstants.Value( 73 ). Example: rows (2,100), (3,400),
	/// (2,1000), (2,1300) with now at 1500. The first row adds 300 and the third adds nothing,
	/// because the next row is also code 2. The last row breaks the loop and is counted after it as
	/// 1500 - 1300 = 200, for 500 in total.
	/// </summary>
	public static int CalculateWaitingTime( int requestId )
	{
		DataTable requestStatusHistory;
		long waitingTime = 0;

        requestStatusHistory = ExecuteDataTable(
            string.Format( ResourceStrings.GetString( 119343 ), requestId ), null );
        for( int index = 0; index < requestStatusHistory.Rows.Count; index++ )
		{
			long currentStatusTime = Convert.ToInt64( requestStatusHistory.Rows[ index ][ ResourceStrings.GetString( 118013 ) ] );

            if ( requestStatusHistory.Rows[ index ][ ResourceStrings.GetString( 118006 ) ].ToString() == GetRequestStatusCode( 2 ) )  
            {
				// The last row has no successor; if it is code 2, it is counted after the loop
				// against the current time.
				if( index >= ( requestStatusHistory.Rows.Count - 1 ) )
				{
					break;
				}

				long nextStatusTime = 
					Convert.ToInt64( requestStatusHistory.Rows[ index + 1 ][ ResourceStrings.GetString( 118013 ) ] );

				// Only a change out of code 2 closes a waiting span, so back-to-back code 2 rows
				// count once, from the later row's time.
				if ( requestStatusHistory.Rows[ index + 1 ][ ResourceStrings.GetString( 118006 ) ].ToString() != GetRequestStatusCode( 2 ) )
				{
					waitingTime = waitingTime + ( nextStatusTime - currentStatusTime );
				}
			}
		}

		if ( requestStatusHistory.Rows.Count > 0 )
		{
        	if ( requestStatusHistory.Rows[ requestStatusHistory.Rows.Count - 1 ][ ResourceStrings.GetString( 118006 ) ].ToString() == GetRequestStatusCode( 2 ) )
			{
				long lastStatusTime = Convert.ToInt64( requestStatusHistory.Rows[ requestStatusHistory.Rows.Count - 1 ][ ResourceStrings.GetString( 118013 ) ] );
				// The stored times are compared with UnixTime.ToUnixSeconds( DateTime.Now ), so
				// they must be in Unix seconds for this sum to hold.
				waitingTime = waitingTime + ( UnixTime.ToUnixSeconds( DateTime.Now ) - lastStatusTime );
			}
		}

		// Integer division drops the remainder, and Convert.ToInt32 throws OverflowException if
		// the quotient exceeds the int range.
		return Convert.ToInt32( waitingTime / IntConstants.Value( 73 ) ); 
	}

	//-- Update the request status, add a note and send the notification e-mail --
	public static bool TryProcessRequest( int requestId, int statusCode, int authorId, string mailAddress, out int outNewStatusCode )
	{
		outNewStatusCode = 0;
		
		try
		{
			// The request's current StatusId is passed to ReadRecord as a record id, and that
			// record's Title becomes the old-status text in the note and the mail.
			UserRequestDao.UserRequest request = UserRequestDao.LoadRecord( requestId );

			RequestRecord previousStatus = ReadRecord( request.StatusId );

			//-- Init Data --
			int newStatus = -1;
			string remark = "";

			//-- Get New Request Status --
			if ( statusCode != 0 )
			{
				// A statusCode of 0 skips the lookup, so newStatus stays -1 and the method returns
				// false, as it does for codes GetStatusId does not know.
				newStatus = GetStatusId( statusCode );
				remark = GetStatusTitle( statusCode );
			}
			if ( newStatus == -1 )
			{
				return false;
			}

			//-- Update Request --
			request.StatusId = newStatus;
			// ProcessedAt is stamped only for codes 3 and 2. FirstProcessedAt is then copied from
			// ProcessedAt whenever it is empty, whatever code was given.
			if ( statusCode == 3 || statusCode == 2 )
			{
				request.ProcessedAt = UnixTime.UnixSecondsNow();
			}
			// Computed from the history as it stands, before this change is written or a note
			// added.
			request.WaitingMinutes = CalculateWaitingTime( requestId );
			if ( !request.FirstProcessedAt.HasValue )
			{
				request.FirstProcessedAt = request.ProcessedAt;
			}
			UserRequestDao.TryUpdate( request );

			//-- Create Request Note --
			RequestNote.NoteRecord note = FillStructFields<RequestNote.NoteRecord>( false );
			note.NoteType = ResourceStrings.GetString( 116489 );
			// The note text is built from the mail address, the old status title and the new
			// status remark, joined by three resource fragments.
			note.NoteText = string.Concat( new string[] {
					mailAddress,
					ResourceStrings.GetString( 116491 ),
					previousStatus.Title,
					ResourceStrings.GetString( 116487 ),
					remark,
					ResourceStrings.GetString( 116508 )
				} );
			note.RequestId = requestId;
			note.AuthorId = authorId;
			note.StatusId = newStatus;
			RequestNote.Save( note );

			//-- Send Notification --
			NotificationMailer.BuildAndSendNotification( requestId, 4, previousStatus.Title, remark, "", "", "" );

			return true;
		}
		catch( Exception e )
		{
			// Any failure reaches the caller as a plain Exception carrying only the original
			// message; false is returned only when the status cannot be resolved.
			throw new Exception( e.Message );
		}
	}

	#endregion

    #region Constructor
	/// <summary>
	/// All members are static; an instance holds no state.
	/// </summary>
	public RequestStatusData() 
	{
	}
	#endregion
}

namespace Zalleren.Net2.ImportExportManager
{
    /// <summary>
    /// This class is used to hold the names of the stored procedures that are executed.
    /// </summary>
    class StoredProcedureNames     
    {                 
        // To reset all the import tables ready for the next import
        internal const string ImportResetTables = "dbo.psp_ResetImportTables";
        // To save the user import to the temp table.
        internal const string ImportUserRecords = "dbo.psp_AddUserImportRecords";      
        // Update a single user record                             
        internal const string ImportUpdateUserRecord = "dbo.psp_UpdateUserImportRecord";
        // To Retrieve Total Number of tokens
        internal const string ImportValidation_NumberOfTokens = "dbo.psp_GetTotalNumberTokens"; 
        // To Validate the departments
        internal const string ImportValidation_Departments = "dbo.psp_ImportValidation_Departments";    
        // To Validate the Access Level
        internal const string ImportValidation_AccessLevels = "dbo.psp_ImportValidation_AccessLevels";
        // To Validate the permissions between two access levels
        internal const string ImportValidation_AccessLevelConflicts = "dbo.psp_ImportValidation_AccessLevelConflicts";
        // To Validate Token Types
        internal const string ImportValidation_TokenTypes = "dbo.psp_ImportValidation_TokenTypes";       
        // To Validate the User Ids   
        internal const string ImportValidation_UserIds = "dbo.psp_ImportValidation_UserIDs";
        // To Validate the FacilityCodes and Tokens combination 
        internal const string ImportValidation_Tokens = "dbo.psp_ImportValidation_Tokens";
        
        // To Validate the User Pin 
        internal const string ImportValidation_PINs = "dbo.psp_ImportValidation_PINs";       
        // To Validate the User Name      
        internal const string ImportValidation_UserNames = "dbo.psp_ImportValidation_UserNames";        
        // To Validate the Date Expiry From,Date Expiry To and Start date  
        internal const string ImportValidation_Dates = "dbo.psp_ImportValidation_Dates";  
        // To Validate the Field Lengths(UserId,UserName,PIN) 
        internal const string ImportValidation_FieldLengths = "dbo.psp_ImportValidation_FieldLengths";
        // Reset invalid flag to zero for valid users after import validation        
        internal const string ImportValidation_ResetInvalidFlag = "dbo.psp_ImportValidation_ResetInvalidFlag";  
        // Update VehicleIds for Old Format Import file
        internal const string ImportValidation_UpdateVehicleIds = "dbo.psp_ImportValidation_UpdateVehicleIds";  
        // To Update references for User Tokens for Old Format
        internal const string ImportTokens_UpdateUserReferenceOldFormat = "dbo.psp_UpdateUserTokensForOldFormat";
        // To Flag the import either invalid or not
        internal const string ImportUpdateExcludedFlag = "dbo.psp_ImportUpdateExcludedFlag";
        // To Insert the valid record to the main database tables
        internal const string ImportValidUserDetailsToDatabase = "dbo.psp_ImportValidUserDetails";
        // To Log the import file has invalid record.
        internal const string ImportFileContainsInvalidData = "dbo.psp_ImportFileHasInvalidData";
        // Retrieves the user export.
        internal const string ExportUserRecords = "dbo.psp_GetUserExportList";
        // Retrieves the user data from the 'vw_InvalidImportedDetails' view.
        internal const string ExportInvalidImportUserRecords = "select * from vw_InvalidImportedDetails";
    }
}

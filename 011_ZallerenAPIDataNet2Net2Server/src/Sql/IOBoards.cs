/*
 * Holds SQL for listing I/O boards and reading one board's inputs and outputs. The input and
 * output queries are limited to rows with OnboardUnit = 1 and sorted by Description.
 */
namespace Zalleren.APIData.Net2.Net2Server.Sql
{
    public static class IOBoards
    {
        public static readonly string GetAll = 
            "SELECT IOBoardID, Description FROM IOBoard ORDER By Description asc";

        public static readonly string GetById = 
            "SELECT IOBoardID, Description FROM IOBoard WHERE IOBoardID = @IOBoardID";

        /// <summary>
        /// The inner JOIN to EventCodeTypes on EventArmingID drops any input whose arming id has no
        /// matching event code type.
        /// </summary>
        public static readonly string GetInputs = 
            "SELECT ect.[type], i.* FROM Inputs i " +
            "JOIN EventCodeTypes ect ON ect.EventCodeTypeID = i.EventArmingID " +
            "WHERE OnboardUnit = 1 AND IOBoardID = @IOBoardID " +
            "ORDER BY Description";

        public static readonly string GetOutputs =
            "SELECT * FROM Outputs WHERE OnBoardUnit=1 AND IOBoardID = @IOBoardID " +
            "ORDER BY Description";
    }
}

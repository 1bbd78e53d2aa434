namespace Zalleren.Net2.OemClientLibrary
{
  using System.Collections.Generic;
  using System.Data;

  /// <summary>
  /// Internal implementation of the OperatorSet wrapper.
  /// </summary>
  internal class Operators : IOperators, IInternalSet
  {
    /// <summary>
    /// The wrapped dataset.
    /// </summary>
    private OperatorSet _opsDataSet;

    /// <summary>
    /// Gets the wrapped dataset for internal useage.
    /// </summary>
    public DataSet InternalDataSource
    {
      get
      {
        return this._opsDataSet;
      }
    }

    /// <summary>
    /// Gets the wrapped dataset for external useage.
    /// </summary>
    public OperatorSet OperatorsDataSource
    {
      get
      {
        return this._opsDataSet;
      }
    }

    /// <summary>
    /// Initializes a new instance of the Operators class.
    /// </summary>
    /// <param name="newSet">
    /// The dataset to wrap.
    /// </param>
    public Operators(OperatorSet newSet)
    {
      this._opsDataSet = newSet;
    }

    /// <summary>
    /// Used to build the operator view to display the operator details.
    /// </summary>
    /// <returns>
    /// The operator names keyed by user ID
    /// </returns>
    public Dictionary<int, string> UsersDictionary()
    {
      // Each name is first name and surname joined by one space; the space is added only when both
      // parts are non-empty, so "Ann" plus "Lee" gives "Ann Lee".
      var opers = new Dictionary<int, string>();
      string operatorName;

      foreach (OperatorSet.OperatorRow operatorRow in this._opsDataSet.Operator.Rows)
      {
        // A row with both names null maps to an empty string rather than being skipped.
        operatorName = string.Empty;
        if (!operatorRow.IsFirstNameNull())
        {
          operatorName = operatorRow.FirstName;
        }

        if (!operatorRow.IsSurnameNull())
        {
          if ((operatorRow.Surname.Length > 0) && (operatorName.Length > 0))
          {
            operatorName += " ";
          }

          operatorName += operatorRow.Surname;
        }

        // Add throws on a repeated UserID, so duplicate operator rows fail the whole call.
        opers.Add(operatorRow.UserID, operatorName);
      }

      return opers;
    }
  }
}

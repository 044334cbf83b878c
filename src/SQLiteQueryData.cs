using System;
using UnityEngine;
using HutongGames.PlayMaker;
using System.Collections;

/// <summary>
/// Perform an SQL query and save the result.
/// </summary>
[ActionCategory("SQLiteKit")]
public class SQLiteQueryData : FsmStateAction 
{

    #region Constant

    /// <summary>
    /// and or maybe more...
    /// </summary>
    public enum ConditionOperator{AND, OR}

    /// <summary>
    /// order result search through ascending or descending
    /// </summary>
    public enum ResultOrder{ASC, DESC}

    #endregion

    #region Public Property

    /// <summary>
    /// SQL: Table name you want to peform query on.
    /// </summary>
    public FsmString tableName;

    /// <summary>
    /// SQL: ( SELECT | Result ) Result field.
    /// </summary>
    public FsmString resultField;

    /// <summary>
    /// SQL: ( WHERE | field1 , field2 , field3 , etc ) Search field
    /// </summary>
    public FsmString[] bindingField;

    /// <summary>
    /// SQL: ( WHERE | = ) Search operator
    /// </summary>
    public FsmString[] bindingOperator;

    /// <summary>
    /// SQL: ( WHERE | value1 , value2 , value3 , etc ) Search value
    /// </summary>
    public FsmString[] bindingValue;

    /// <summary>
    /// SQL: ( WHERE | multiple | AND ) If more than one Search Binding is defined, set how to use the operator
    /// </summary>
    public ConditionOperator[] conditionOperator;

    /// <summary>
    /// SQL: Make sure you want to order, Sorting result by field, leave empty if not
    /// </summary>
    public FsmString orderBy;

    /// <summary>
    /// SQL: ( ASC | DESC ) - Order by Ascending or Descending
    /// </summary>
    public ResultOrder orderType;

    /// <summary>
    /// SQL: Limit the result to the first few query rows, leave empty if not
    /// </summary>
    public FsmString limitValue;

    /// <summary>
    /// Query result get stored using this variable
    /// </summary>
    public FsmString[] storeResultSet;

    #endregion

    #region Public Method

    /// <summary>
    /// Builds a SELECT from the fields below and stores up to storeResultSet.Length values of
    /// resultField as strings. The action always finishes, even after an exception.
    /// </summary>
    public override void OnEnter ()
	{
        try 
        {
            string query       = "select "+resultField.Value+" from "+tableName.Value;
            ArrayList bindings = new ArrayList ();

            if(bindingField.Length > 0)
            {
                query += " where ";
                // bindingOperator, bindingValue and conditionOperator are indexed in step with
                // bindingField. conditionOperator needs one fewer entry, since a joiner only goes
                // between clauses. Example: fields a,b with operators "=",">" and AND give "a=?
                // and b>?".
                for(int i = 0; i < bindingField.Length; i++)
                {
                    query += bindingField[i].Value + bindingOperator[i].Value + "?";
                    // Values are passed in clause order, so each one lines up with its "?" marker.
                    bindings.Add( bindingValue[i].Value );
                    if(i < (bindingField.Length-1))
                    {
                        query += " " + conditionOperator[i].ToString().ToLower() + " ";
                    }
                }
            }

            // An empty orderBy or limitValue leaves that clause out.
            if(orderBy.Value.Length > 0)
            {
                query += " order by " + orderBy.Value + " " + orderType.ToString().ToLower();
            }

            if(limitValue.Value.Length > 0)
            {
                query += " limit " + limitValue.Value;
            }

            Hashtable[] queryResult = DBManager.instance.fetchAll(query, bindings, new string[]{resultField.Value});
            // Each target takes the row with the same index. If there are fewer rows than targets,
            // the extra targets keep their old value and a warning is logged.
            for(int i = 0; i < storeResultSet.Length; i++)
            {
                try
                {
                    storeResultSet[i].Value = queryResult[i][resultField.Value].ToString();
                }
                catch (Exception ex)
                {
                    Debug.LogWarning(ex.ToString());
                    continue;
                }
            }
        }
        catch (Exception ex)
        {
            // Any error while building or running the query is logged, and the state still
            // finishes below.
            Debug.LogException(ex);
        }
		Finish ();            
	}

    #endregion

}

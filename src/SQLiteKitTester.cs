/*
 * Waits each frame until connector reports readyToUse, then selects the db_card rows with id below
 * 10. It logs each column with its runtime type and then prints the first row's id. Only
 * querySelect is run; the other query strings are unused.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SQLiteKitTester : MonoBehaviour
{
	public DBManager connector;
	public GUIText UIlog;
	
	
	private string queryDelete  = "delete from db_card where id=?";
	private string queryUpdate =  "update db_card set enable=1" ;
	private string queryInsert = "INSERT INTO db_card (enable) VALUES(?)";
	private string querySelect  =  "select * from db_card where id<?";
	private string queryGroup =  "select max(id) as num from db_card where 1";
	
	// Use this for initialization
	void Start () {
		StartCoroutine(Do());
		print("This is printed immediately");
		
	}
	
	private IEnumerator Do()
	{
		Debug.Log("Do now");
		// Polls once per frame because DBManager connects inside a coroutine over several frames.
		while(!connector.readyToUse)
			yield return null;
		Debug.Log("Do after wile");
		
		
		Debug.Log("Start");
		
		string log = string.Empty;
		
		
		System.Collections.ArrayList condition = new System.Collections.ArrayList();
		condition.Add(10);
		Hashtable[] result = connector.fetchAll( querySelect,condition);
		Debug.Log("length :"+result.Length);
		Debug.Log("After get result");
		
		
		Hashtable row;
		foreach(System.Collections.Hashtable r in result)
		{
			row = r;
			foreach (System.Object key in row.Keys) 
			{
				
				log += key+":"+ row[key].ToString()+"\n";
				Debug.Log(row[key].GetType());
			    if(row[key].GetType().Equals(typeof(int)))
				{
					Debug.Log("Found int");
				}
			}
			
		}
		
		// Indexing result[0] throws when no row has an id below 10, and the cast throws unless
		// fetchAll stored id as an int.
		Debug.Log((int)result[0]["id"]);
		
		Debug.Log(log);
	
	}
	
	
}

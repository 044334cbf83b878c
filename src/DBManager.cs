/*
 * Opens a SQLite database through SQLiteDB and runs queries on it for the rest of the program.
 * connectDB starts a coroutine that finds the database file according to pathType. When the local
 * copy is missing or its stored version differs, the coroutine first copies the file into
 * persistentDataPath from StreamingAssets or a URL. It then opens the file from disk or from its
 * bytes in memory. readyToUse also serves as a busy flag: the query methods refuse to run while it
 * is false, clear it while they work, and set it again on both success and failure. Callers must
 * wait for readyToUse before querying, because connecting finishes over several frames.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;

public class DBManager : MonoBehaviour
{
	/// <summary>
	/// Where connectDBProcess looks for the database; path and fileName are combined differently
	/// for each value.
	/// </summary>
	public enum PathType
	{
		URL = 0,
		PersistentDataPath = 1,
		StreamingAssetsPath = 2
	}
	/// <summary>
	/// Assigned in Start rather than Awake, so it is only available once this object has started.
	/// </summary>
	public static DBManager instance ;
	public PathType pathType;
	/// <summary>
	/// Disk opens the file in persistentDataPath; Memory copies the bytes into a MemoryStream and
	/// opens that instead.
	/// </summary>
	public enum ReadMode
	{
		Disk = 0,
		Memory = 1
	}
	
	//====================================== var =======================
	public ReadMode readMode =  ReadMode.Disk;
	public string path;
	public string fileName;
	public string version;
	/// <summary>
	/// Download progress from 0 to 1, updated each frame by downloadProcess and reset to 0 when
	/// connecting starts or a download fails.
	/// </summary>
	public float updatingProgress = 0;
	/// <summary>
	/// When true, a StreamingAssets copy stores version in PlayerPrefs under path+fileName, and
	/// isOlderVersion compares against it.
	/// </summary>
	public bool syncToPersistPath = false;
	/// <summary>
	/// True only while a connection is open and no query is running; the query methods clear it
	/// while they work.
	/// </summary>
	public bool readyToUse = false;
	/// <summary>
	/// When true, connecting first deletes the stored version and the local database copy, which
	/// forces a fresh copy.
	/// </summary>
	public bool resetHistoryVersion = false;
	public bool debug = false;
	public SQLiteDB connection = null;
	/// <summary>
	/// Set by writeDatabaseFile and read by connectDBProcess after cloneDataBase finishes; reset to
	/// false at the start of each clone.
	/// </summary>
	private bool cloneSuccess=false;
	private float time=0;
	
	/// <summary>
	/// When instance is already set, this object's GameObject is destroyed at the end of the frame.
	/// </summary>
	void Awake()
	{
		if (instance != null)
		{
			Destroy(gameObject);
		}
		DontDestroyOnLoad(gameObject);
	}

	// Use this for initialization
	void Start ()
	{
		instance = this;
	}
	
	/// <summary>
	/// Decides whether a local copy must be replaced. Returns false whenever syncToPersistPath is
	/// off; otherwise returns true when PlayerPrefs has no entry under path+fileName or that entry
	/// differs from version. Example: path "db/", fileName "game.db", version "2" and stored "1"
	/// under key "db/game.db" gives true.
	/// </summary>
	private bool isOlderVersion()
	{
		if(!syncToPersistPath)
		{
			return false;
		}

		if(!PlayerPrefs.HasKey(path+fileName))
		{
			return true;
		}


		if(!version.Equals(PlayerPrefs.GetString(path+fileName)))
		{
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Returns at once; the connection becomes usable when readyToUse turns true.
	/// </summary>
	public void connectDB()
	{
		StartCoroutine(connectDBProcess());
	}
	
	/// <summary>
	/// Clears the file settings and closes the connection; connection must be non-null, which
	/// reconnect and OnApplicationQuit check before calling.
	/// </summary>
	public void disconnect()
	{
		path = string.Empty;
		fileName = string.Empty;
		version = string.Empty;
		connection.Close();
		connection = null;
		updatingProgress = 0;
		readyToUse = false;
	}

	public IEnumerator connectDBProcess()
	{
		System.DateTime executionTime_Start = System.DateTime.Now;
		updatingProgress = 0;
		
		if(resetHistoryVersion)
		{
			try
			{
				PlayerPrefs.DeleteKey(path+fileName);
				// The deleted path matches where the branches below write the file: the URL branch
				// stores fileName directly under persistentDataPath, and the others add path.
				System.IO.File.Delete(Application.persistentDataPath+"/"+(pathType==PathType.URL ? "" : path)+fileName);
			}catch
			{
				// Any exception ends the coroutine without connecting.
				yield break;
			}
			
		}
		
		string filePath = string.Empty;
		
		//==============================StreamingAssetsPath==========================================
		if (pathType==PathType.StreamingAssetsPath)
		{
			// The local copy sits under persistentDataPath with the same relative path it has in
			// StreamingAssets.
			filePath = Application.persistentDataPath+"/"+path+fileName;
			if(!System.IO.File.Exists(filePath)|| isOlderVersion())
			{
				
				// Waits for the copy to finish before checking cloneSuccess; in Memory mode
				// cloneDataBase opens the connection itself from the downloaded bytes.
				yield return StartCoroutine(cloneDataBase(getStreamingPath(),filePath));
				
				// cloneSuccess is only set by writeDatabaseFile, so this block runs in Disk mode
				// only, and a Memory-mode copy never records the version.
				if(cloneSuccess)
				{
					if( readMode == ReadMode.Disk)
						createConnection(filePath);
					if(syncToPersistPath)
						PlayerPrefs.SetString(path+fileName,version); 
				}
			}
			else
			{
				if( readMode == ReadMode.Disk)
					createConnection(filePath);
				else
					createMemoryConnection(File.ReadAllBytes(filePath));
			}
		}
		//==============================PersistentDataPath===========================================
		else if(pathType==PathType.PersistentDataPath)
		{
			
			filePath = Application.persistentDataPath+"/"+path+fileName;
			
			// PersistentDataPath never copies anything: a missing file leaves readyToUse false,
			// with at most a log message.
			if(!System.IO.File.Exists(filePath))
			{
				if(debug)
					Debug.LogError ("\nCould not found "+filePath);
				
			}
			else
			{
				if( readMode == ReadMode.Disk)
					createConnection(filePath);
				else
					createMemoryConnection(File.ReadAllBytes(filePath));
			}
			
		}
		//==============================URL==========================================================
		else
		{
			// URL downloads are saved as fileName alone, without path, since path here is the
			// remote location.
			filePath = Application.persistentDataPath+"/"+fileName;
			
			if(!System.IO.File.Exists(filePath)|| isOlderVersion())
			{
				yield return StartCoroutine(cloneDataBase(path+"/"+fileName,filePath));
				
				if(cloneSuccess)
				{
					if( readMode == ReadMode.Disk)
						createConnection(filePath);
					
					
					// Stored even when syncToPersistPath is false, but isOlderVersion only
					// compares it when that flag is true.
					PlayerPrefs.SetString(path+fileName,version); 
				}
			}
			else
			{
				if( readMode == ReadMode.Disk)
					createConnection(filePath);
				else
					createMemoryConnection(File.ReadAllBytes(filePath));
			}
		}
		
		
		System.DateTime executionTime_Stop = System.DateTime.Now;
		if(debug)
			Debug.Log (GetType().ToString()+".cs Connecting Time : " + (executionTime_Stop-executionTime_Start));
		
	}
	
	/// <summary>
	/// Opens the file on disk and sets readyToUse; if SQLiteDB throws, readyToUse stays false and
	/// connection still holds the new SQLiteDB.
	/// </summary>
	private void createConnection(string path)
	{
		try
		{
			System.DateTime executionTime_Start = System.DateTime.Now;
			connection = new SQLiteDB();
			connection.Open(path);
			readyToUse = true;
			
			if(debug)
				Debug.Log ("\nSuccessfully to connect :" + path + " in disk");
			
			System.DateTime executionTime_Stop = System.DateTime.Now;
			if(debug)
				Debug.Log (GetType().ToString()+".cs Execution Time : " + (executionTime_Stop-executionTime_Start));
		}
		catch(System.Exception e)
		{
			if(debug)
				Debug.LogError("\nCloud not open database Exception "+e.ToString());
			readyToUse = false;
		}
	}
	
	
	/// <summary>
	/// Opens a connection from raw bytes; if readyToUse is already true it does not connect and
	/// only marks progress as complete.
	/// </summary>
	private void createMemoryConnection(byte[] bytes)
	{
		
		try
		{
			if(!readyToUse)
			{
				System.DateTime executionTime_Start = System.DateTime.Now;
				connection = new SQLiteDB();
				MemoryStream stream = new MemoryStream();
				// The stream name is the text before the first dot, e.g. "game.db" gives "game"; a
				// name without a dot is used whole.
				string file = fileName.Split('.')[0];
				stream.Write(bytes,0,bytes.Length);
				
				connection.OpenStream(file,stream);
				readyToUse = true;
				if(debug)
					Debug.Log ("\nSuccessfully to connect :" + path+"/"+fileName + " in memory");
				
				System.DateTime executionTime_Stop = System.DateTime.Now;
				
				if(debug)
					Debug.Log (GetType().ToString()+".cs Execution Time : " + (executionTime_Stop-executionTime_Start));
				
			}
			else
			{
				if(debug)
					Debug.LogWarning("Could not connect to memory because it has been connected");
				updatingProgress = 1;
			}
			
			
		}
		catch(System.Exception e)
		{
			if(debug)
				Debug.LogError("\nCloud not open database Exception "+e.ToString());
			readyToUse = false;
		}
		
		
	}
	
	private string getStreamingPath()
	{
		return Application.streamingAssetsPath + "/"+ path+fileName;
	}
	
	/// <summary>
	/// Creates or overwrites localPath with the downloaded bytes and sets cloneSuccess; the target
	/// directory must already exist, otherwise FileStream throws and cloneSuccess stays false.
	/// </summary>
	private void writeDatabaseFile(byte[] bytes,string localPath)
	{
		try
		{
			System.DateTime executionTime_Start = System.DateTime.Now;
			using (System.IO.FileStream fileStream = new FileStream(localPath, FileMode.Create, FileAccess.Write))
			{
				fileStream.Write (bytes, 0, bytes.Length);
				fileStream.Close ();
				
			}
			cloneSuccess = true;
			if(debug)
				Debug.Log("Successfully to clone database "+localPath);
			
			System.DateTime executionTime_Stop = System.DateTime.Now;
			if(debug)
				Debug.Log (GetType().ToString()+".cs Execution Time : " + (executionTime_Stop-executionTime_Start));
		}
		catch(System.Exception e)
		{
			if(debug)
				Debug.LogError("\nWrite database fail with Exception "+e.ToString());
			readyToUse = false;
		}
	}
	
	private IEnumerator cloneDataBase(string Url,string localPath)
	{
		if(debug)
			Debug.Log("Download database from :"+ Url);
		cloneSuccess = false;
		byte[] bytes = null;
		// Current millisecond, 0 to 999, appended as ?v= to URL downloads so a cached copy is less
		// likely, e.g. "remote/game.db" becomes "remote/game.db?v=437"; StreamingAssets reads get
		// no suffix.
		int randomCache  = System.DateTime.Now.Millisecond;
		string dbpath = Url;
		if(pathType==PathType.URL)
			dbpath = dbpath +"?v="+randomCache;
		
		WWW  www = new WWW(dbpath);
		
		yield return StartCoroutine(downloadProcess(www));
		
		// Any WWW error leaves bytes null, which takes the failure branch below.
		if(www.error==null)
		{
			bytes = www.bytes;
		}
		
		
		if(bytes !=null)
		{
			if( readMode == ReadMode.Disk)
				writeDatabaseFile(bytes,localPath);
			else
				createMemoryConnection(bytes);
		}
		else
		{
			if(debug)
				Debug.LogError("\nCould not download from"+Url);
			readyToUse = false;
			updatingProgress = 0;
		}
		
		yield return null;
	}
	
	/// <summary>
	/// Raises the request's thread priority, copies its progress into updatingProgress once per
	/// frame until it is done, then sets progress to 1.
	/// </summary>
	private IEnumerator downloadProcess(WWW www)
	{
		www.threadPriority = ThreadPriority.High;
		while(!www.isDone)
		{
			updatingProgress = www.progress;
			yield return null;
		}
		updatingProgress = 1;
		yield return www;
	}
	
	public void reconnect()
	{
		if(connection!=null)
		{
			// disconnect clears the names, so they are kept for the new connection.
			string keptPath = path;
			string keptFileName = fileName;
			string keptVersion = version;
			disconnect();
			path = keptPath;
			fileName = keptFileName;
			version = keptVersion;
			// Restarts the full connect flow, so a changed version or resetHistoryVersion can
			// trigger a new copy.
			StartCoroutine(connectDBProcess());
		}
	}
	
	//=============================== destroy =====================
	void OnDestroy()
	{
		// Destroy and quit run the same cleanup; the second call finds connection null and does
		// nothing.
		OnApplicationQuit();
	}
	void OnApplicationQuit()
	{
		if(connection!=null)
		{
			disconnect();
			
			System.GC.Collect();
		}
		
	}
	
	
	//=================================== Utils display func ============================
	
	public string[] getColumnName(string table)
	{
		readyToUse = false;
		System.Collections.ArrayList row_list = new System.Collections.ArrayList();
		SQLiteQuery query =null;
		
		try
		{
			
			System.DateTime executionTime_Start = System.DateTime.Now;
			query =  new SQLiteQuery(connection, "PRAGMA table_info("+table +");");
			
			while (query.Step())
				row_list.Add(query.GetString("name"));
			
			System.DateTime executionTime_Stop = System.DateTime.Now;
			
			if(debug)
				Debug.Log ("PRAGMA table_info(" + table+")\n"+GetType().ToString()+".cs Execution Time : " + (executionTime_Stop-executionTime_Start));
			
			query.Release();
			readyToUse = true;
			
			
			return row_list.ToArray(typeof( string )) as string[];
			
		}
		catch(System.Exception e)
		{
			if(query!=null)
				query.Release();
			
			if(debug)
				Debug.LogError("Could get column name");
			if(debug)
				Debug.LogError("Exception : " + e.Message);
			readyToUse = true;
			return null;
		}
	}
	
	/// <summary>
	/// Returns 0 while readyToUse is false instead of asking the connection.
	/// </summary>
	public long getLastInsertId()
	{
		if(!readyToUse)
		{
			if(debug)
				Debug.LogError("Connection is busy ");
			return 0;
		}
		
		return connection.LastInsertRowId();
		
	}
	
	//================================= Utils action query =============================
	public object fetchOne(string sql,string columnName,System.Collections.ArrayList binding= null)
	{
		
		// Runs sql, steps one row and returns the value of columnName, or null when the connection
		// is busy or any step throws.
		if(!readyToUse)
		{
			if(debug)
				Debug.LogError("Connection is busy ");
			return null;
		}
		
		readyToUse = false;
		SQLiteQuery query =null;
		object reuslt = null;
		try
		{
			System.DateTime executionTime_Start = System.DateTime.Now;
			query = new SQLiteQuery(connection, sql);
			if(binding!=null)
			{
				// Bindings are applied in order by runtime type: int, float (widened to double),
				// double and byte[] get typed binds. Anything else is cast to string, so other
				// types throw, and a null element throws on GetType; both end in the catch below.
				for(int i =0
				    ;i< binding.Count
				    ;i++)
				{
					if(binding[i].GetType().Equals(typeof(int)))
						query.Bind((int)binding[i]);
					else if(binding[i].GetType().Equals(typeof(float)))
						query.Bind((double)(float)binding[i]);
					else if(binding[i].GetType().Equals(typeof(double)))
						query.Bind((double)binding[i]);
					else if(binding[i].GetType().Equals(typeof(byte[])))
						query.Bind((byte[])binding[i]);
					else
						query.Bind((string)binding[i]);
				}	
			}
			query.Step();
			// readyToUse is restored before the column is read, so the reads below run with the
			// flag already set.
			readyToUse = true;
			
			try
			{
				// The getters are tried as string, integer, double, then blob; the first that does
				// not throw wins, and each failure resets the result to null so the next getter is
				// tried.
				reuslt = query.GetString(columnName);
			}catch
			{
				reuslt = null;
			}
			
			try
			{
				if(reuslt==null)
					reuslt = query.GetInteger(columnName);
			}catch
			{
				reuslt = null;
			}
			
			try
			{
				if(reuslt==null)
					reuslt = query.GetDouble(columnName);
				
			}catch
			{
				reuslt = null;
			}
			
			try
			{
				if(reuslt==null)
					reuslt = query.GetBlob(columnName);
				
			}catch
			{
				reuslt = null;
			}
			
			query.Release();
			
			System.DateTime executionTime_Stop = System.DateTime.Now;
			
			if(debug)
				Debug.Log (sql +"\n"+GetType().ToString()+".cs Execution Time : " + (executionTime_Stop-executionTime_Start));
			
			return reuslt;
			
		}catch(System.Exception e)
		{
			if(query!=null)
				query.Release();
			
			if(debug)
				Debug.LogError("Could not query \n"+sql);
			if(debug)
				Debug.LogError("Exception : " + e.Message);
			readyToUse = true;
			
		}
		return null;
		
	}
	
	public Hashtable[] fetchAll(string sql,System.Collections.ArrayList binding= null,string[] fetchingCols=null)
	{
		
		
		// Returns every row as a Hashtable keyed by column name, null when busy or on any
		// exception, and an empty array when no row matches.
		if(!readyToUse)
		{
			if(debug)
				Debug.LogError("Connection is busy ");
			return null;
		}
		
		readyToUse = false;
		System.Collections.ArrayList list = new System.Collections.ArrayList();
		Hashtable row = new Hashtable();
		SQLiteQuery query =null;
		try
		{
			System.DateTime executionTime_Start = System.DateTime.Now;
			string[] cols = null;
			System.Collections.ArrayList uniqueCols =new System.Collections.ArrayList();
			// Without fetchingCols, the column list comes from the tables named in sql, and each
			// column is kept once even if several tables share it.
			if(fetchingCols==null)
			{
				// The table list is the text between a lowercase "from" and "where", "order by" or
				// "limit", e.g. "select * from db_card where id<?" gives "db_card". An uppercase FROM
				// gives one piece, so [1] throws and the method returns null.
				string str=  Regex.Split(sql,"from")[1];
				str=  Regex.Split(str,"where|order by|limit")[0];
				str = str.Trim();
				string[] tables = str.Split(',');
				foreach(string t in tables)
				{
					// getColumnName returns null on failure, which makes the foreach below throw,
					// so the whole fetch returns null.
					cols = this.getColumnName(t);
					foreach(string c in cols)
					{
						if(!uniqueCols.Contains(c))
							uniqueCols.Add(c);
					}
				}
				cols = uniqueCols.ToArray(typeof(string)) as string[];
				
			}
			else
			{
				cols = fetchingCols;
			}
			
			query = new SQLiteQuery(connection, sql);
			if(binding!=null)
			{
				for(int i =0
				    ;i< binding.Count
				    ;i++)
				{
					if(binding[i].GetType().Equals(typeof(int)))
						query.Bind((int)binding[i]);
					else if(binding[i].GetType().Equals(typeof(float)))
						query.Bind((double)(float)binding[i]);
					else if(binding[i].GetType().Equals(typeof(double)))
						query.Bind((double)binding[i]);
					else if(binding[i].GetType().Equals(typeof(byte[])))
						query.Bind((byte[])binding[i]);
					else
						query.Bind((string)binding[i]);
				}	
			}
			
			
			while (query.Step())
			{
				// Each column is stored under the first getter that succeeds, trying string,
				// integer, double, then blob; a column the row lacks gets no key at all.
				foreach(string col in cols)
				{
					try
					{
						string val = query.GetString(col);
						row.Add(col,val);
						continue;
					}catch{}
					try
					{
						int val = query.GetInteger(col);
						row.Add(col,val);
						continue;
					}catch{}
					try
					{
						double val = query.GetDouble(col);
						row.Add(col,val);
						continue;
					}catch{}
					try
					{
						byte[] val = query.GetBlob(col);
						row.Add(col,val);
						continue;
					}catch{}
					
					
				}
				
				
				// A fresh Hashtable is made after each add, so the stored row is not refilled by
				// the next one.
				list.Add(row);
				row = new Hashtable();
				
			}
			
			query.Release();
			readyToUse = true;
			
			System.DateTime executionTime_Stop = System.DateTime.Now;
			
			if(debug)
				Debug.Log (sql +"\n"+GetType().ToString()+".cs Execution Time : " + (executionTime_Stop-executionTime_Start));
			
			
			return list.ToArray(typeof( Hashtable )) as Hashtable[];
			
		}catch(System.Exception e)
		{
			if(query!=null)
				query.Release();
			
			if(debug)
				Debug.LogError("Could not query \n"+sql);
			if(debug)
				Debug.LogError("Exception : " + e.Message);
			readyToUse = true;
		}
		return null;
		
	}
	
	/// <summary>
	/// Runs sql once for its effect, stepping a single time; a busy connection or an exception only
	/// produces a log when debug is on.
	/// </summary>
	public void  Query(string sql,System.Collections.ArrayList binding= null)
	{
		
		if(!readyToUse)
		{
			if(debug)
				Debug.LogError("Connection is busy ");
			return;
		}
		readyToUse = false;
		SQLiteQuery query =null;
		try
		{
		System.DateTime executionTime_Start = System.DateTime.Now;
		query = new SQLiteQuery(connection, sql);
		if(binding!=null)
		{
		for(int i =0
		    ;i< binding.Count
		    ;i++)
		{
		if(binding[i].GetType().Equals(typeof(int)))
		query.Bind((int)binding[i]);
		else if(binding[i].GetType().Equals(typeof(float)))
		query.Bind((double)(float)binding[i]);
		else if(binding[i].GetType().Equals(typeof(double)))
		query.Bind((double)binding[i]);
		else if(binding[i].GetType().Equals(typeof(byte[])))
		query.Bind((byte[])binding[i]);
		else
		query.Bind((string)binding[i]);
		}
		}
		query.Step();
		query.Release();
		readyToUse = true;
		
		System.DateTime executionTime_Stop = System.DateTime.Now;
		
		
		if(debug)
		Debug.Log (sql +"\n"+GetType().ToString()+".cs Execution Time : " + (executionTime_Stop-executionTime_Start));
		}catch(System.Exception e)
		{
			if(query!=null)
				query.Release();
			
		if(debug)
		Debug.LogError("Could not query \n"+sql);
		if(debug)
		Debug.LogError("Exception : " + e.Message);
			readyToUse = true;
		}
		return;
		
		}
}

// DBManager's modes and query calls, SQLiteKitTester and the SQLiteQueryData PlayMaker action,
// each in a tiny scene that sets the fields as a scene file would.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using HutongGames.PlayMaker;
using UnityEngine;
using Xunit;

public class DatabaseToolsTests : IDisposable
{
	/// <summary>
	/// Folder beside the test binaries that holds the game.db every test copies, serves or opens;
	/// the asserts expect its db_card table to have 3 rows.
	/// </summary>
	static readonly string Streaming = Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
	/// <summary>
	/// xUnit makes a new instance for each test, so each test gets its own temp folder as the
	/// persistent path, and no game.db or PlayerPrefs file carries over from another test.
	/// </summary>
	readonly string dir = Path.Combine(Path.GetTempPath(), "t9-db-" + Guid.NewGuid().ToString("N"));
	/// <summary>
	/// Path where a persistent-path or downloaded copy is expected: directly under dir, with the
	/// manager's fileName.
	/// </summary>
	string Copy
	{
		get { return Path.Combine(dir, "game.db"); }
	}

	/// <summary>
	/// DBManager.instance is static, so it is cleared along with the engine before each test points
	/// the persistent path at dir and the streaming path at Streaming.
	/// </summary>
	public DatabaseToolsTests()
	{
		EngineHost.Reset();
		DBManager.instance = null;
		Directory.CreateDirectory(dir);
		EngineHost.SetPaths(dir, Streaming);
	}

	/// <summary>
	/// An IOException on delete is swallowed, so a file still held open leaves the temp folder
	/// behind instead of failing the test.
	/// </summary>
	public void Dispose()
	{
		EngineHost.Reset();
		DBManager.instance = null;
		try
		{
			Directory.Delete(dir, true);
		}
		catch (IOException)
		{
		}
	}

	// A scene holding one DBManager (plus what `more` adds); its Start runs in the first frame.
	static DBManager Scene(DBManager.PathType type, DBManager.ReadMode mode = DBManager.ReadMode.Disk, string path = "", Action<DBManager> more = null)
	{
		// db stays null until LoadScene runs the build callback; after that, one Frame is run
		// before db is returned.
		DBManager db = null;
		EngineHost.RegisterScene("T9 Database", () =>
		{
			db = Build.Add<DBManager>("DBManager");
			db.pathType = type;
			db.readMode = mode;
			db.path = path;
			db.fileName = "game.db";
			db.version = "1";
			db.syncToPersistPath = true;
			db.debug = true;
			// more runs after the manager's fields are set, so extra components can be handed the
			// finished DBManager.
			more?.Invoke(db);
		});
		EngineHost.LoadScene("T9 Database");
		EngineHost.Frame();
		return db;
	}

	/// <summary>
	/// Runs a frame and sleeps 1 ms between checks, so background work such as a download can
	/// finish; after `seconds` of wall time (10 by default) it returns false instead of throwing,
	/// and the caller asserts.
	/// </summary>
	static bool Until(Func<bool> done, double seconds = 10)
	{
		var clock = Stopwatch.StartNew();
		while (!done())
		{
			if (clock.Elapsed.TotalSeconds > seconds)
			{
				return false;
			}
			EngineHost.Frame();
			Thread.Sleep(1);
		}
		return true;
	}

	// connectDB as the game's scripts call it; done when a new connection is open.
	static bool Connect(DBManager db)
	{
		// A repeated connect must produce a different connection object, so the wait can't be
		// satisfied by the one left from the previous call.
		SQLiteDB old = db.connection;
		db.connectDB();
		return Until(() => db.readyToUse && db.connection != null && db.connection != old);
	}

	/// <summary>
	/// Gives null when there is no open connection, as the disconnect test asserts.
	/// </summary>
	static object Cards(DBManager db)
	{
		return db.fetchOne("select count(*) as n from db_card", "n");
	}

	[Fact]
	public void PersistentModeOpensOnlyTheFileAlreadyThere()
	{
		DBManager db = Scene(DBManager.PathType.PersistentDataPath);
		db.connectDB();
		// Gives the manager 0.2 s of frames to prove it stays closed while no file exists under
		// dir.
		EngineHost.Run(0.2f);
		Assert.False(db.readyToUse);
		Assert.Null(db.connection);
		Assert.False(File.Exists(Copy)); // nothing copied from StreamingAssets

		// The same manager, with no new scene, connects once the file is in place.
		File.Copy(Path.Combine(Streaming, "game.db"), Copy);
		Assert.True(Connect(db));
		Assert.Equal(3, Cards(db));
	}

	[Fact]
	public void UrlModeDownloadsKeepsTheCopyAndSyncsOrResetsItsVersion()
	{
		// Binding port 0 lets the OS pick a free port; the listener is stopped so HttpListener can
		// take that port number.
		var listener = new TcpListener(IPAddress.Loopback, 0);
		listener.Start();
		int port = ((IPEndPoint)listener.LocalEndpoint).Port;
		listener.Stop();
		byte[] image = File.ReadAllBytes(Path.Combine(Streaming, "game.db"));
		// Every request path, including failed ones, is recorded; the server task adds to this
		// list from another thread, so all access is under a lock.
		var requests = new List<string>();
		// While true, the server answers 404 for the database too, which imitates a failed
		// download.
		bool down = false;
		using var http = new HttpListener();
		http.Prefixes.Add("http://127.0.0.1:" + port + "/");
		http.Start();
		// The loop ends only when GetContext throws, which happens after http.Stop in the finally
		// block.
		Task server = Task.Run(() =>
		{
			while (true)
			{
				HttpListenerContext c;
				try
				{
					c = http.GetContext();
				}
				catch (Exception)
				{
					return;
				}
				lock (requests)
				{
					requests.Add(c.Request.Url.AbsolutePath);
				}
				if (c.Request.Url.AbsolutePath == "/db/game.db" && !down)
				{
					c.Response.OutputStream.Write(image, 0, image.Length);
				}
				else
				{
					c.Response.StatusCode = 404;
				}
				c.Response.Close();
			}
		});
		int Downloads()
		{
			lock (requests)
			{
				return requests.Count;
			}
		}
		try
		{
			DBManager db = Scene(DBManager.PathType.URL, path: "http://127.0.0.1:" + port + "/db");
			Assert.True(Connect(db));
			Assert.Equal(new[] { "/db/game.db" }, requests);
			Assert.Equal(image, File.ReadAllBytes(Copy)); // kept directly under the persistent path
			Assert.Equal("1", PlayerPrefs.GetString(db.path + "game.db"));
			Assert.Equal(3, Cards(db));

			// Requests are counted after each connect: 1 after the kept copy is reopened, 2 after
			// the version change, 3 after the history reset.
			Assert.True(Connect(db)); // same version: opens the kept copy
			Assert.Equal(1, Downloads());

			db.version = "2"; // syncToPersistPath: a new version downloads again
			Assert.True(Connect(db));
			Assert.Equal(2, Downloads());
			Assert.Equal("2", PlayerPrefs.GetString(db.path + "game.db"));

			db.resetHistoryVersion = true; // same version, but the history is dropped first
			Assert.True(Connect(db));
			Assert.Equal(3, Downloads());
			Assert.Equal(3, Cards(db));

			db.resetHistoryVersion = false;
			db.version = "3";
			// Until waits for the fourth request to be seen while the manager is still not ready;
			// the extra 0.2 s of frames then shows it doesn't become ready later.
			down = true; // the new version fails to download: nothing opens and the version is not stored
			db.connectDB();
			Assert.True(Until(() => Downloads() == 4 && !db.readyToUse));
			EngineHost.Run(0.2f);
			Assert.False(db.readyToUse);
			Assert.Equal("2", PlayerPrefs.GetString(db.path + "game.db"));
			down = false; // so the next run tries again
			Assert.True(Connect(db));
			Assert.Equal("3", PlayerPrefs.GetString(db.path + "game.db"));
		}
		finally
		{
			http.Stop();
			// Waits at most 5 s for the server loop to exit once the listener is stopped.
			server.Wait(5000);
		}
	}

	[Fact]
	public void MemoryModeReadsTheDatabaseWithoutACopyOnDisk()
	{
		DBManager db = Scene(DBManager.PathType.StreamingAssetsPath, DBManager.ReadMode.Memory);
		Assert.True(Connect(db));
		Assert.Equal(3, Cards(db));
		// Memory mode reads straight from StreamingAssets, so no game.db appears under dir.
		Assert.False(File.Exists(Copy));
	}

	[Fact]
	public void MemoryModeReadsTheCopyAlreadyThereIntoMemory()
	{
		File.Copy(Path.Combine(Streaming, "game.db"), Copy);
		DBManager db = Scene(DBManager.PathType.PersistentDataPath, DBManager.ReadMode.Memory);
		Assert.True(Connect(db));
		Assert.Equal(3, Cards(db));

		// Starts a second scene within the same test; the copy made above is still under dir.
		EngineHost.Reset();
		DBManager.instance = null;
		// The key has no prefix because the path is empty in this scene, and "1" matches the
		// version Scene sets.
		PlayerPrefs.SetString("game.db", "1"); // a kept copy of the current version
		db = Scene(DBManager.PathType.StreamingAssetsPath, DBManager.ReadMode.Memory);
		Assert.True(Connect(db));
		Assert.Equal(3, Cards(db));
	}

	[Fact]
	public void ReconnectOpensTheSameDatabaseAgainAndDisconnectClosesIt()
	{
		DBManager db = Scene(DBManager.PathType.StreamingAssetsPath);
		Assert.True(Connect(db));
		SQLiteDB first = db.connection;
		db.reconnect();
		// The limit is 3 s here instead of the default 10.
		Assert.True(Until(() => db.readyToUse && db.connection != null && db.connection != first, 3));
		Assert.Equal(3, Cards(db));

		db.disconnect();
		Assert.False(db.readyToUse);
		Assert.Null(db.connection);
		Assert.Null(Cards(db));
	}

	[Fact]
	public void QueriesBindEachTypeKeepColumnTypesAndHoldTheBusyFlag()
	{
		DBManager db = Scene(DBManager.PathType.StreamingAssetsPath);
		Assert.True(Connect(db));
		// Column n is never given a value, so every row has it as NULL.
		db.Query("create table t9 (i INTEGER, d REAL, s TEXT, b BLOB, n INTEGER)");
		// The ArrayList binds to the ?s in order: an int, a double, a string and a byte[].
		db.Query("insert into t9 values (?, ?, ?, ?, NULL)", new ArrayList { 7, 2.5, "seven", new byte[] { 1, 2 } });
		db.Query("insert into t9 (i) values (?)", new ArrayList { 8 });
		// The second insert gets rowid 2, which comes back as a long.
		Assert.Equal(2L, db.getLastInsertId());
		Assert.Equal(new[] { "i", "d", "s", "b", "n" }, db.getColumnName("t9"));

		Hashtable row = Assert.Single(db.fetchAll("select * from t9 where s=? and b=?", new ArrayList { "seven", new byte[] { 1, 2 } }));
		// An INTEGER column comes back as an int (7, not 7L) and a REAL column as a double.
		Assert.Equal(7, row["i"]);
		Assert.Equal(2.5, row["d"]);
		Assert.Equal("seven", row["s"]);
		Assert.Equal(new byte[] { 1, 2 }, row["b"]);
		Assert.False(row.ContainsKey("n")); // a NULL column is left out
		Assert.Equal(2.5, db.fetchOne("select d from t9 where d=?", "d", new ArrayList { 2.5 }));
		// The second row has only i = 8, so a descending order gives 8, then 7.
		Assert.Equal(new object[] { 8, 7 }, db.fetchAll("select * from t9 order by i desc limit 2").Select(r => r["i"]));

		// While readyToUse is false, fetchAll gives null and Query does nothing, so the count
		// below is still 2.
		db.readyToUse = false; // busy: another query is running
		Assert.Null(db.fetchAll("select * from t9"));
		db.Query("delete from t9");
		db.readyToUse = true;
		Assert.Equal(2, db.fetchOne("select count(*) as n from t9", "n"));
	}

	[Fact]
	public void KitTesterReadsItsCardRowsOnceTheDatabaseIsReady()
	{
		DBManager db = Scene(DBManager.PathType.StreamingAssetsPath, more: d =>
			Build.Add<SQLiteKitTester>("SQLiteKitTester").connector = d);
		// The tester must wait through these frames without error while nothing is connected.
		EngineHost.Run(0.2f); // waits for the connection
		Assert.True(Connect(db));
		EngineHost.Run(0.2f);
		Assert.Empty(EngineHost.Errors); // its rows were read, ids as ints
		Assert.True(db.readyToUse);

		// Its logging is silent here (src/Debug.cs), so show it really reads db_card: with no row it fails.
		db.Query("delete from db_card");
		// A second tester is added after the rows are deleted; reading a card row then fails with
		// an index error, which shows up in EngineHost.Errors.
		Build.Add<SQLiteKitTester>("SQLiteKitTester 2").connector = db;
		EngineHost.Run(0.2f);
		Assert.Contains(EngineHost.Errors, e => e.Contains("IndexOutOfRange"));
	}

	[Fact]
	public void QueryActionSelectsWithBoundValuesAndStoresTheRows()
	{
		PlayMakerFSM fsm = null;
		SQLiteQueryData action = null;
		DBManager db = Scene(DBManager.PathType.StreamingAssetsPath, more: d =>
		{
			fsm = Build.Add<PlayMakerFSM>("Card Query");
			FsmVariables v = fsm.FsmVariables;
			// "third" is preset so the test can show that a target with no matching row keeps its
			// old value.
			v.GetFsmString("third").Value = "none";
			// Builds a query on db_card where enable = 0 OR id > 1, ordered by id descending with
			// a limit of 2, whose id values go into three string variables.
			fsm.AddAction("QUERY", action = new SQLiteQueryData
			{
				tableName = "db_card",
				resultField = "id",
				bindingField = new FsmString[] { "enable", "id" },
				bindingOperator = new FsmString[] { "=", ">" },
				bindingValue = new FsmString[] { "0", "1" },
				conditionOperator = new[] { SQLiteQueryData.ConditionOperator.OR },
				orderBy = "id",
				orderType = SQLiteQueryData.ResultOrder.DESC,
				limitValue = "2",
				storeResultSet = new[] { v.GetFsmString("first"), v.GetFsmString("second"), v.GetFsmString("third") },
			});
		});
		Assert.True(Connect(db));
		// The asserts follow at once, so the action has already run and finished inside SendEvent.
		fsm.SendEvent("QUERY");
		// enable=0 or id>1 -> 1, 2, 3; descending, first two; the third target keeps its value.
		Assert.Equal(new[] { "3", "2", "none" }, new[] { "first", "second", "third" }.Select(n => fsm.FsmVariables.GetFsmString(n).Value));
		Assert.True(action.Finished);
		// The busy flag is released once the query is done.
		Assert.True(db.readyToUse);
	}
}

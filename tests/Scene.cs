/*
 * Gives each test its own data folder by pointing PERSISTENT_DATA_PATH at a new temp directory,
 * and records every Unity log message. Loading screens, running commands and stepping frames are
 * handed to Stage. Tests load a screen, issue Do commands, then read texts, logs or SQLite rows.
 * Dispose unloads the stage, restores the global HTTP timeout, unhooks the log handler and clears
 * pooled connections. Parallel runs are turned off because scenes share static state such as
 * AppConfig and the log event.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Microsoft.Data.Sqlite;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// A fresh data folder, the screens built and run as the player builds and runs them, and what they log.
/// </summary>
public sealed class Scene : IDisposable
{
    /// <summary>
    /// OnLog and Logged both lock this list when they touch it.
    /// </summary>
    public readonly List<string> Logs = new List<string>();

    /// <summary>
    /// Captured at construction so Dispose can put the global timeout back after a test changes it.
    /// </summary>
    readonly TimeSpan requestTimeout = BestHTTP.HTTPManager.RequestTimeout;

    Stage stage;

    public Scene()
    {
        // The "N" format gives 32 hex digits with no hyphens, and a new folder per scene keeps one
        // test's files from reaching another.
        Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", Path.Combine(Path.GetTempPath(), "scene-" + Guid.NewGuid().ToString("N")));
        Application.logMessageReceived += OnLog;
    }

    public string DataPath
    {
        get { return AppConfig.GetDataPath(); }
    }

    void OnLog(string condition, string stackTrace, LogType type)
    {
        lock (Logs)
        {
            Logs.Add(condition);
        }
    }

    public bool Logged(string line)
    {
        lock (Logs)
        {
            return Logs.Contains(line);
        }
    }

    public T Load<T>() where T : MonoBehaviour
    {
        return (T)Load(typeof(T).Name);
    }

    public MonoBehaviour Load(string screen)
    {
        // Only one screen is live at a time, so the previous stage is unloaded first.
        stage?.Unload();
        stage = Stage.Load(screen);
        return stage.Screen;
    }

    public void Do(string command)
    {
        // A command may hand back a different stage through the out parameter, for example when it
        // switches scenes, so later commands go to that stage.
        stage.Execute(command, out stage);
    }

    public T Find<T>(string name) where T : class
    {
        // GameObject.Find returns null for a missing name, so a wrong name fails here with a
        // NullReferenceException.
        return GameObject.Find(name).GetComponent<T>();
    }

    public string Text(string name)
    {
        return Find<Text>(name).text;
    }

    /// <summary>
    /// Runs frames until done, for at most the given seconds.
    /// </summary>
    public void WaitFor(Func<bool> done, double seconds = 20)
    {
        Stopwatch clock = Stopwatch.StartNew();
        // Steps frames 0.05 seconds at a time, which is roughly 400 steps at the default 20
        // seconds.
        while (!done() && clock.Elapsed.TotalSeconds < seconds)
        {
            stage.Wait(0.05);
        }
        // Only this final check decides the result, so a condition that becomes true on the last
        // step still passes.
        Assert.True(done(), "timed out waiting");
    }

    /// <summary>
    /// Creates the email screens' databases from the shipped schema, then runs the given SQL on emailcontacts.db.
    /// </summary>
    public void CreateDatabases(string emailContactsSql)
    {
        foreach (string name in new[] { "emailcontacts", "savedcontacts" })
        {
            // Each schema file is read from the Schema folder beside the test binaries.
            Execute(name, File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Schema", name + ".sql")));
        }
        Execute("emailcontacts", emailContactsSql);
    }

    public void Execute(string database, string sql)
    {
        // The path is built by plain concatenation, which relies on DataPath ending with a
        // separator.
        using (SqliteConnection connection = new SqliteConnection("Data Source=" + DataPath + database + ".db"))
        {
            connection.Open();
            using (SqliteCommand command = new SqliteCommand(sql, connection))
            {
                command.ExecuteNonQuery();
            }
        }
    }

    /// <summary>
    /// The rows of a query, each as its columns joined by '|'.
    /// </summary>
    public List<string> Rows(string database, string sql)
    {
        List<string> rows = new List<string>();
        using (SqliteConnection connection = new SqliteConnection("Data Source=" + DataPath + database + ".db"))
        {
            connection.Open();
            using (SqliteDataReader reader = new SqliteCommand(sql, connection).ExecuteReader())
            {
                while (reader.Read())
                {
                    string[] columns = new string[reader.FieldCount];
                    for (int i = 0; i < columns.Length; i++)
                    {
                        // A database NULL arrives as DBNull, whose ToString is empty, so it shows
                        // as nothing between the bars.
                        columns[i] = reader[i].ToString();
                    }
                    rows.Add(string.Join("|", columns));
                }
            }
        }
        return rows;
    }

    public void Dispose()
    {
        stage?.Unload();
        BestHTTP.HTTPManager.RequestTimeout = requestTimeout;
        Application.logMessageReceived -= OnLog;
        // Clearing the pools closes cached connections, which releases the .db files in the temp
        // folder.
        SqliteConnection.ClearAllPools();
    }
}

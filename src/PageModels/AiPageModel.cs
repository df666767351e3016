/*
 * Answers chat questions about the local SQLite database in two AI round trips. SendMessage asks
 * CallGemini for a SELECT statement built from a description of the EF Core model. It then strips
 * fences with CleanSql, screens the query with IsSafeSelectQuery, runs it on a read-only
 * connection through ExecuteSqlQuery, and passes the first 2000 characters of the JSON result back
 * to CallGemini for a plain-English answer. Every outcome after the user's message, failures
 * included, is appended to Messages as an "ai" entry. IsBusy blocks a second send until the
 * current one ends.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using SchoolUI.Data;
using SchoolUI.Models;
using System.Collections.ObjectModel;
using System.Net.Http;
using System.Text;
using System.Text.Json;

namespace SchoolUI.PageModels;

public partial class AiPageModel : ObservableObject
{
    /// <summary>
    /// One client for the page model's lifetime, shared by both calls of each send.
    /// </summary>
    private readonly HttpClient _httpClient = new();
    private readonly SchoolLocalDbContext _db;

    public AiPageModel(SchoolLocalDbContext db)
    {
        _db = db;
        Messages = new ObservableCollection<AiChatMessage>();
    }

    public ObservableCollection<AiChatMessage> Messages { get; }

    [ObservableProperty]
    private string? inputText;

    [ObservableProperty]
    private bool isBusy;

    [RelayCommand]
    public async Task SendMessage()
    {
        // A blank input or a send already in progress returns without adding any message.
        if (string.IsNullOrWhiteSpace(InputText) || IsBusy)
            return;

        string userText = InputText;
        // Cleared before the awaits so the input box empties at once; the question lives on in
        // userText.
        InputText = string.Empty;

        Messages.Add(new AiChatMessage
        {
            Role = "user",
            Content = userText
        });

        IsBusy = true;

        try
        {
            // =====================================================
            // STEP 1: Ask AI to generate SQL
            // =====================================================
            string rawSql = await CallGemini(userText, isSqlMode: true);

            string sql = CleanSql(rawSql);

            if (string.IsNullOrWhiteSpace(sql))
            {
                Show("I couldn't generate a valid query. Try rephrasing.");
                return;
            }

            // =====================================================
            // STEP 2: Safety check (prevent dangerous SQL)
            // =====================================================
            if (!IsSafeSelectQuery(sql))
            {
                Show("⚠️ Unsafe or invalid query blocked.");
                return;
            }

            // =====================================================
            // STEP 3: Execute SQL locally
            // =====================================================
            string aiContext = await ExecuteSqlQuery(sql);

            // The cap keeps the second prompt bounded. The cut can fall in the middle of the JSON,
            // and the model receives it as cut.
            string safeContext = aiContext.Length > 2000
                ? aiContext.Substring(0, 2000)
                : aiContext;

            // =====================================================
            // STEP 4: Convert raw JSON into human answer
            // =====================================================
            string finalPrompt = $"""
            You are a helpful data assistant.
            
            User question:
            {userText}
            
            SQL used:
            {sql}
            
            Database result (JSON):
            {safeContext}
            
            Rules:
            - Do NOT show SQL
            - Do NOT show JSON
            - Answer naturally in plain English
            """;

            string finalAnswer = await CallGemini(finalPrompt, isSqlMode: false);

            // An empty string here means the response lacked candidates or parts, as CallGemini
            // returns "" in those cases.
            if (string.IsNullOrWhiteSpace(finalAnswer))
            {
                finalAnswer = "I found data but couldn't format it properly.";
            }

            Messages.Add(new AiChatMessage
            {
                Role = "ai",
                Content = finalAnswer
            });
        }
        catch (Exception ex)
        {
            Messages.Add(new AiChatMessage
            {
                Role = "ai",
                Content = "Error: " + ex.Message
            });
        }
        finally
        {
            IsBusy = false;
        }
    }

    // =====================================================
    // UI helper
    // =====================================================
    private void Show(string text)
    {
        Messages.Add(new AiChatMessage
        {
            Role = "ai",
            Content = text
        });
    }

    // =====================================================
    // GEMINI CALL (shared)
    // =====================================================
    private async Task<string> CallGemini(string prompt, bool isSqlMode)
    {
        // Built on every call, though only the SQL-mode system prompt embeds it.
        string schema = GetDatabaseSchemaWithRelations();

        string systemPrompt = isSqlMode
            ? $"""
                You are a READ-ONLY SQL generator.
                
                RULES:
                - Only SELECT queries
                - No INSERT, UPDATE, DELETE, DROP
                - No explanations
                - Output ONLY SQL
                - Always LIMIT 50 results
                
                DATABASE SCHEMA:
                {schema}
                """
            : $"""
                You are a helpful assistant that converts database results into clean human-readable answers.
                Be short, clear, and natural.
                No SQL. No JSON.
                """;

        // The endpoint comes from application settings, and no request headers are added, so the
        // whole request target is this value.
        string geminiUrl =
            Properties.Settings.Default._aiUrl;

        // Serialized as a system instruction with one text part plus a single user turn with one
        // text part. JsonSerializer keeps the lower-case property names as written.
        var payload = new
        {
            systemInstruction = new
            {
                parts = new[]
                {
                    new { text = systemPrompt }
                }
            },
            contents = new[]
            {
                new
                {
                    role = "user",
                    parts = new[]
                    {
                        new { text = prompt }
                    }
                }
            }
        };

        var requestBody = new StringContent(
            JsonSerializer.Serialize(payload),
            Encoding.UTF8,
            "application/json"
        );

        // The status code isn't checked, so an error body is parsed like any other. A body that
        // isn't JSON makes Parse throw, and SendMessage shows that as "Error: ...".
        var response = await _httpClient.PostAsync(geminiUrl, requestBody);
        string responseString = await response.Content.ReadAsStringAsync();

        using JsonDocument doc = JsonDocument.Parse(responseString);

        var root = doc.RootElement;

        // Each missing step of candidates[0].content.parts[0] returns "", which SendMessage turns
        // into its fallback messages. A part without "text" throws from GetProperty instead.
        if (!root.TryGetProperty("candidates", out var candidates))
            return "";

        if (candidates.GetArrayLength() == 0)
            return "";

        var firstCandidate = candidates[0];

        if (!firstCandidate.TryGetProperty("content", out var contentNode))
            return "";

        if (!contentNode.TryGetProperty("parts", out var parts))
            return "";

        if (parts.GetArrayLength() == 0)
            return "";

        string text = parts[0].GetProperty("text").GetString() ?? "";

        return text.Trim();
    }

    // =====================================================
    // CLEAN SQL
    // =====================================================
    private string CleanSql(string sql)
    {
        if (string.IsNullOrWhiteSpace(sql))
            return "";

        // Removes Markdown code fences around the query. For example, "```sql\nSELECT * FROM
        // T;\n```" becomes "SELECT * FROM T" once the semicolon is dropped below.
        sql = sql.Replace("```sql", "")
                 .Replace("```", "")
                 .Trim();

        // Only one trailing semicolon is removed; a query with several statements keeps its inner
        // semicolons.
        if (sql.EndsWith(";"))
            sql = sql[..^1];

        return sql.Trim();
    }

    // =====================================================
    // SQL SAFETY CHECK
    // =====================================================
    private bool IsSafeSelectQuery(string sql)
    {
        if (string.IsNullOrWhiteSpace(sql))
            return false;

        string lower = sql.ToLower().Trim();

        // The leading-word test runs after trimming, so leading whitespace is allowed but a WITH
        // clause or a comment is rejected.
        if (!lower.StartsWith("select"))
            return false;

        string[] dangerous =
        {
            "insert", "update", "delete", "drop",
            "alter", "truncate", "exec", "xp_"
        };

        // This is a plain substring test on the lower-cased text, so a column or literal
        // containing a word like "updated" also blocks the query.
        return !dangerous.Any(d => lower.Contains(d));
    }

    // =====================================================
    // SQL EXECUTION
    // =====================================================
    private async Task<string> ExecuteSqlQuery(string sql)
    {
        // Reuses the EF Core context's connection string but opens a separate connection in
        // ReadOnly mode, so SQLite refuses writes on it regardless of the text check.
        var connectionString = new SqliteConnectionStringBuilder(
            _db.Database.GetDbConnection().ConnectionString)
        {
            Mode = SqliteOpenMode.ReadOnly
        };

        await using var connection = new SqliteConnection(connectionString.ToString());

        await connection.OpenAsync();

        await using var command = connection.CreateCommand();
        command.CommandText = sql;

        await using var reader = await command.ExecuteReaderAsync();

        var results = new List<Dictionary<string, object?>>();

        while (await reader.ReadAsync())
        {
            var row = new Dictionary<string, object?>();

            // Column names become keys, so a repeated name in the result set overwrites the
            // earlier value in that row.
            for (int i = 0; i < reader.FieldCount; i++)
            {
                var value = reader.GetValue(i);

                // DBNull is mapped to null so the serializer writes JSON null.
                row[reader.GetName(i)] =
                    value is DBNull ? null : value;
            }

            results.Add(row);
        }

        // The indentation whitespace also counts toward the 2000-character cap in SendMessage.
        return JsonSerializer.Serialize(results, new JsonSerializerOptions
        {
            WriteIndented = true
        });
    }

    /// <summary>
    /// Lists each entity's table name, its CLR property names with type names, and its foreign
    /// keys. For composite keys, only the first property of each side is printed, as in "FK:
    /// T.ParentId -&gt; P.Id". Property names can differ from the actual column names the generated
    /// SQL must use.
    /// </summary>
    private string GetDatabaseSchemaWithRelations()
    {
        var sb = new StringBuilder();

        foreach (var entity in _db.Model.GetEntityTypes())
        {
            sb.AppendLine($"Table: {entity.GetTableName()}");

            foreach (var prop in entity.GetProperties())
            {
                sb.AppendLine($"  - {prop.Name} ({prop.ClrType.Name})");
            }

            foreach (var fk in entity.GetForeignKeys())
            {
                sb.AppendLine(
                    $"  FK: {entity.GetTableName()}.{fk.Properties.First().Name} " +
                    $"-> {fk.PrincipalEntityType.GetTableName()}.{fk.PrincipalKey.Properties.First().Name}"
                );
            }

            sb.AppendLine();
        }

        return sb.ToString();
    }
}

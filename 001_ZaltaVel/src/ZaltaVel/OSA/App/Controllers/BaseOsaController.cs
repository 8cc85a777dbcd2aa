/*
 * Reads a JSON request body into a typed object and reports how that went, either as a detailed
 * RequestJsonResult with status, raw text, sizes and timings, or as a compact Result<T>.
 * ReadRequestJsonAsync drives the flow: it calls ReadRequestBodyAsync to get the buffered body as
 * text, then deserializes it with Newtonsoft.Json. DeserializeRequestJsonAsync wraps that call and
 * turns every non-success status into a failed Result<T>. Result<T> carries either a value or an
 * exception, and its implicit conversions let methods return a plain value or exception directly.
 */
using Microsoft.AspNetCore.Mvc;
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using System.IO;
using System.Text;
using Microsoft.AspNetCore.Http;

namespace ZaltaVel.OSA.App.Controllers;

public class BaseOsaController : ControllerBase
{
    /// <summary>
    /// Virtual so that a derived controller can report its own module name in place of the base
    /// one.
    /// </summary>
    public virtual string MODNAME => "BaseOsaController";

    /// <summary>
    /// Each path sets one status: ReadFailed, EmptyBody, NullResult, ParseFailed or Success. Only
    /// ReadFailed and ParseFailed also carry an exception.
    /// </summary>
    public async Task<RequestJsonResult<T>> ReadRequestJsonAsync<T>(HttpRequest request)
    {
        var ret = new RequestJsonResult<T>();

        // A null request is reported as a read failure rather than thrown, so the caller still
        // gets a result object back.
        if (request == null)
        {
            ret.Status = RequestJsonStatus.ReadFailed;
            ret.Exception = new ArgumentNullException(nameof(request));
            return ret;
        }

        ret.ContentType = request.ContentType ?? "";
        ret.DeclaredContentLength = request.ContentLength;

        // ReadMs covers only the body read. The same stopwatch is restarted before parsing, so
        // ParseMs does not include the read time.
        var timer = Stopwatch.StartNew();
        var read = await this.ReadRequestBodyAsync(request);
        ret.ReadMs = timer.Elapsed.TotalMilliseconds;

        if (!read.Success)
        {
            ret.Status = RequestJsonStatus.ReadFailed;
            ret.Exception = read.Exception;
            return ret;
        }

        ret.RawBody = read.Value ?? "";
        // This counts UTF-16 characters, not bytes, so it can differ from DeclaredContentLength.
        // For example, a body of é is 1 character but 2 UTF-8 bytes.
        ret.CharacterCount = ret.RawBody.Length;

        // Whitespace-only text such as "  " also counts as empty and is never handed to the
        // parser.
        if (string.IsNullOrWhiteSpace(ret.RawBody))
        {
            ret.Status = RequestJsonStatus.EmptyBody;
            return ret;
        }

        timer.Restart();

        try
        {
            ret.Value = Newtonsoft.Json.JsonConvert.DeserializeObject<T>(ret.RawBody);
            ret.ParseMs = timer.Elapsed.TotalMilliseconds;
            // When the JSON deserializes to null, for example the literal null with a reference
            // type T, the status is NullResult rather than Success.
            ret.Status = ret.Value == null ? RequestJsonStatus.NullResult : RequestJsonStatus.Success;
        }
        catch (Exception ex)
        {
            ret.ParseMs = timer.Elapsed.TotalMilliseconds;
            ret.Status = RequestJsonStatus.ParseFailed;
            ret.Exception = ex;
        }

        return ret;
    }

    public async Task<Result<T>> DeserializeRequestJsonAsync<T>(HttpRequest request)
    {
        var readResult = await this.ReadRequestJsonAsync<T>(request);
        // EmptyBody and NullResult have no exception, so an InvalidDataException is built from
        // FailureDetail to make the Result count as failed. FailureDetail also becomes its
        // Message.
        if (!readResult.Success) return new Result<T>(readResult.Exception ?? new InvalidDataException(readResult.FailureDetail), readResult.FailureDetail);
        // On success FailureDetail is empty, so the Message is an empty string.
        return new Result<T>(readResult.Value, readResult.FailureDetail);
    }

    public async Task<Result<string>> ReadRequestBodyAsync(HttpRequest request)
    {
        try
        {
            // EnableBuffering lets the body be read more than once. The reader is opened with
            // leaveOpen true, so disposing it does not close the body. Afterwards the stream is
            // rewound to the start, so later readers see the whole body again.
            request.EnableBuffering();
            using var reader = new StreamReader(request.Body, Encoding.UTF8, false, 1024, true);
            var ret = await reader.ReadToEndAsync();
            if (request.Body.CanSeek) request.Body.Seek(0, SeekOrigin.Begin);
            // The string here, and the exception below, become a Result<string> through its
            // implicit conversions.
            return ret;
        }
        catch (Exception ex)
        {
            return ex;
        }
    }
}

/// <summary>
/// Collects the outcome of ReadRequestJsonAsync together with its diagnostics. Status starts at
/// ReadFailed, so an instance that is never filled in reads as failed.
/// </summary>
public class RequestJsonResult<T>
{
    public RequestJsonStatus Status { get; set; } = RequestJsonStatus.ReadFailed;
    public T? Value { get; set; }
    public string RawBody { get; set; }
    public Exception? Exception { get; set; }
    public string ContentType { get; set; } = "";
    public long? DeclaredContentLength { get; set; }
    public int CharacterCount { get; set; }
    public double ReadMs { get; set; }
    public double ParseMs { get; set; }

    public bool Success => Status == RequestJsonStatus.Success;

    /// <summary>
    /// Turns the status into a message for the caller. The two failure statuses append
    /// ExceptionDetail, giving the fixed text followed by the exception type name and message.
    /// </summary>
    public string FailureDetail
    {
        get
        {
            switch (Status)
            {
                case RequestJsonStatus.Success: return "";
                case RequestJsonStatus.EmptyBody: return "The request had no body content.";
                case RequestJsonStatus.NullResult: return "The request body was valid json but deserialized to null.";
                case RequestJsonStatus.ReadFailed: return $"Failed to read the request body. {ExceptionDetail}";
                case RequestJsonStatus.ParseFailed: return $"Failed to parse the request body as json. {ExceptionDetail}";
                default: return ExceptionDetail;
            }
        }
    }

    public string ExceptionDetail
    {
        get
        {
            if (Exception == null) return "";
            return $"{Exception.GetType().Name}: {Exception.Message}";
        }
    }

    /// <summary>
    /// One-line log summary. A missing Content-Length prints as none, and times use one decimal
    /// place, e.g. readMs=3.2.
    /// </summary>
    public string DiagnosticSummary
    {
        get
        {
            var declaredLength = DeclaredContentLength.HasValue ? DeclaredContentLength.Value.ToString() : "none";
            return $"contentType={ContentType} declaredLength={declaredLength} chars={CharacterCount} readMs={ReadMs:n1} parseMs={ParseMs:n1}";
        }
    }
}

/// <summary>
/// Holds either a value or an exception. Success depends only on the exception being null, so a
/// default Result&lt;T&gt; counts as successful with a default Value.
/// </summary>
public struct Result<T>
{
    public bool Success => Exception == null;
    public string? Message;
    public Exception? Exception;
    public T? Value;

    public Result(T value, string? message = null)
    {
        Value = value;
        Message = message;
        Exception = null;
    }

    public Result(Exception exception, string? message = null)
    {
        Value = default;
        Exception = exception;
        // When no message is given, one is built from the exception as its type name and text,
        // e.g. "InvalidDataException: bad data".
        Message = string.IsNullOrEmpty(message) && exception != null
            ? $"{exception.GetType().Name}: {exception.Message}"
            : message;
    }

    public Result<U> As<U>()
    {
        // Only a failure can change type: the exception and message carry over, but a value of T
        // cannot become a U.
        if (Success) throw new InvalidOperationException("A successful Result<T> cannot be converted to Result<U>.");
        return new Result<U>(Exception!, Message);
    }

    public static implicit operator Result<T>(Exception exception)
    {
        return new Result<T>(exception);
    }

    public static implicit operator Result<T>(T value)
    {
        return new Result<T>(value);
    }

    /// <summary>
    /// Unwrapping a failed result throws, so callers check Success before converting to T.
    /// </summary>
    public static implicit operator T?(Result<T> result)
    {
        if (!result.Success) throw new InvalidOperationException("A failed Result<T> cannot be converted to T.");
        return result.Value;
    }
}

/*
 * Turns exceptions from web client calls into plain text, one line per message. For an
 * XcsWebClientException with a response body, the body is parsed as a JSON object, and its
 * top-level message property is preferred.
 */
using Newtonsoft.Json;
using Microsoft.CSharp.RuntimeBinder;
using System;
using System.Dynamic;
using System.Text;
using Brimerel.Xcalibur.Common.Models.Exceptions;

namespace BrimerelFisher.Xcalibur.HomePage.Extensions
{
    internal static class WebClientExceptionExtensions
    {
        /// <summary>
        /// Flattens nested AggregateExceptions, then walks each inner exception's InnerException
        /// chain, so every level of every chain adds a line unless its message is empty.
        /// </summary>
        public static string FlattenWebClientException(this AggregateException aex)
        {
            var stringBuilder = new StringBuilder();
            foreach (var ex in aex.Flatten().InnerExceptions)
            {
                var innerEx = ex;
                do
                {
                    if (innerEx is XcsWebClientException webex && !string.IsNullOrEmpty(webex.ResponseContent))
                    {
                        var responseMessage = string.Empty;
                        try
                        {
                            // A body that is not a JSON object raises JsonException, and a missing
                            // or non-string message raises RuntimeBinderException; both leave
                            // responseMessage empty.
                            dynamic responseObject = JsonConvert.DeserializeObject<ExpandoObject>(webex.ResponseContent);
                            responseMessage = (string)(responseObject?.message ?? string.Empty);
                        }
                        catch (JsonException)
                        {
                        }
                        catch (RuntimeBinderException)
                        {
                        }
                        finally
                        {
                            // Runs after success or after either caught exception, so a blank JSON
                            // message falls back to the exception's own Message.
                            if (string.IsNullOrWhiteSpace(responseMessage) && !string.IsNullOrEmpty(innerEx.Message))
                            {
                                responseMessage = innerEx.Message;
                            }
                        }

                        // If both the JSON message and Message are empty, an empty line is still
                        // written.
                        stringBuilder.AppendLine(responseMessage);
                    }
                    else if (!string.IsNullOrEmpty(innerEx.Message))
                    {
                        stringBuilder.AppendLine(innerEx.Message);
                    }

                    innerEx = innerEx.InnerException;
                }
                while (innerEx != null);
            }

            return $"{stringBuilder}";
        }

        /// <summary>
        /// Unlike FlattenWebClientException, this neither walks inner exceptions nor falls back to
        /// Message. It writes ErrorMessage, then the JSON message line, which is blank when parsing
        /// fails.
        /// </summary>
        public static string GetResponseContent(this XcsWebClientException wce)
        {
            var stringBuilder = new StringBuilder();
            if (!string.IsNullOrWhiteSpace(wce.ErrorMessage))
            {
                _ = stringBuilder.AppendLine(wce.ErrorMessage);
            }

            if (!string.IsNullOrEmpty(wce.ResponseContent))
            {
                var responseMessage = string.Empty;
                try
                {
                    dynamic responseObject = JsonConvert.DeserializeObject<ExpandoObject>(wce.ResponseContent);
                    responseMessage = (string)(responseObject?.message ?? string.Empty);
                }
                catch (JsonException)
                {
                }
                catch (RuntimeBinderException)
                {
                }
                finally
                {
                    _ = stringBuilder.AppendLine(responseMessage);
                }
            }

            return $"{stringBuilder}";
        }
    }
}

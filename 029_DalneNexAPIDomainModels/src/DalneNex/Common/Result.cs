using System;
using System.Text;

namespace DalneNex.Common
{
    /// <summary>
    /// Encapsulates the result of service operations
    /// </summary>
    public class Result
    {
        /// <summary>
        /// Whether the operation succeeded.
        /// </summary>
        public bool IsSuccess { get; }

        /// <summary>
        /// The error message of the operation if it failed.
        /// </summary>
        public string Error { get; }

        /// <summary>
        /// The exception of the operation if it failed.
        /// </summary>
        public Exception Exception { get; }

        /// <summary>
        /// Wether the operation failed.
        /// </summary>
        public bool IsFailure => !IsSuccess;

        /// <summary>
        /// Success requires an error of exactly string.Empty and failure requires any other value,
        /// so a null error passes either check; a failing result can therefore carry a null
        /// message.
        /// </summary>
        protected Result(bool isSuccess, string error, Exception exception = null)
        {
            if (isSuccess && error != string.Empty)
                throw new InvalidOperationException();
            if (!isSuccess && error == string.Empty)
                throw new InvalidOperationException();

            IsSuccess = isSuccess;
            Error = error;
            Exception = exception;
        }

        /// <summary>
        /// Returns a failing <see cref="Result"/>.
        /// </summary>
        /// <param name="message">The error message.</param>
        /// <returns><see cref="Result"/></returns>
        public static Result Fail(string message)
        {
            return new Result(false, message);
        }

        /// <summary>
        /// Returns a failing <see cref="Result"/>.
        /// </summary>
        /// <typeparam name="T">The type of the <see cref="Result"/>.</typeparam>
        /// <param name="message">The error message.</param>
        /// <returns><see cref="Result{T}"/></returns>
        public static Result<T> Fail<T>(string message)
        {
            return new Result<T>(default(T), false, message, null);
        }

        /// <summary>
        /// Returns a failing <see cref="Result"/>.
        /// </summary>
        public static Result<T> Fail<T>(Exception exception)
        {
            // A null exception throws NullReferenceException here rather than yielding a failing
            // result.
            var errorBuilder = new StringBuilder(exception.Message);
            var innerException = exception.InnerException;
            var ctr = 0;
            // At most nine inner messages are added after the outer one, which bounds the text for
            // deep or cyclic exception chains.
            while (innerException != null && ++ctr < 10)
            {
                // AppendLine adds the newline after each inner message, so the outer message and
                // the first inner one are joined with no separator.
                errorBuilder.AppendLine(innerException.Message);
                innerException = innerException.InnerException;
            }
            return new Result<T>(default(T), false, errorBuilder.ToString(), exception);
        }

        /// <summary>
        /// Returns a failing <see cref="Result"/>.
        /// </summary>
        public static Result Fail(Exception exception)
        {
            var errorBuilder = new StringBuilder(exception.Message);
            var innerException = exception.InnerException;
            var ctr = 0;
            while (innerException != null && ++ctr < 10)
            {
                errorBuilder.AppendLine(innerException.Message);
                innerException = innerException.InnerException;
            }
            return new Result(false, errorBuilder.ToString(), exception);
        }

        /// <summary>
        /// Returns a successful <see cref="Result"/>.
        /// </summary>
        public static Result Ok()
        {
            return new Result(true, string.Empty);
        }

        /// <summary>
        /// Returns a successful <see cref="Result"/>.
        /// </summary>
        /// <typeparam name="T">The type of the <see cref="Result"/>.</typeparam>
        public static Result<T> Ok<T>(T value)
        {
            return new Result<T>(value, true, string.Empty);
        }

        /// <summary>
        /// Returns the first failure in argument order and ignores the rest; an empty array yields
        /// a success.
        /// </summary>
        public static Result Combine(params Result[] results)
        {
            foreach (var result in results)
            {
                if (result.IsFailure)
                    return result;
            }
            return Ok();
        }
    }

    /// <summary>
    /// Encapsulates the result of service operations.
    /// </summary>
    /// <typeparam name="T">The value of the result.</typeparam>
    public class Result<T> : Result
    {
        private readonly T _value;

        /// <summary>
        /// The value of the result.
        /// </summary>
        public T Value
        {
            get
            {
                // Reading the value of a failed result throws, so callers must check IsSuccess
                // first.
                if (!IsSuccess)
                    throw new InvalidOperationException();
                return _value;
            }
        }

        /// <summary>
        /// Only the Result factories and this assembly can build one, which keeps the error rules
        /// in the base constructor.
        /// </summary>
        protected internal Result(T value, bool isSuccess, string error, Exception exception = null) : base(isSuccess, error, exception)
        {
            _value = value;
        }
    }
}

/*
 * Wraps a log4net logger named after a given type and forwards fatal-level messages to it, with or
 * without an exception.
 */
using System;
using log4net;

namespace SmartOtp
{
    /// <summary>
    /// log4net.ILogをラップするクラスです。
    /// </summary>
    public class Logger
    {
        internal readonly log4net.ILog _logger;

        /// <summary>
        /// 指定した型の名前でロガー名を作成します。
        /// </summary>
        public static Logger GetLogger(Type type)
        {
            return new Logger(LogManager.GetLogger(type));
        }

        /// <summary>
        /// The constructor is private, so instances can only be created through GetLogger.
        /// </summary>
        private Logger(ILog logger)
        {
            _logger = logger;
        }

        /// <summary>
        /// 致命的なエラーとして、指定したメッセージを記録します。
        /// </summary>
        public void Fatal(object message)
        {
            _logger.Fatal(message);
        }

        /// <summary>
        /// 致命的なエラーとして、指定したメッセージを記録します。
        /// 例外情報を含めます。
        /// </summary>
        public void Fatal(object message, Exception exception)
        {
            _logger.Fatal(message, exception);
        }
    }
}

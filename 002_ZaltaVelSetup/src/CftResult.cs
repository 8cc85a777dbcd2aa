using System;

namespace ZaltaVel.Setup {
	/// <summary>
	/// Success and Failure depend only on the exception. A warning never makes a result fail.
	/// </summary>
	public class CftResult<T> {
		#region Properties

		private Exception _exception;
		private T _result;
		private string _userString = "";
		private string _url = "";
		private string _warning = "";

		public CftResult() {
		}

		public CftResult(T result) {
			_result = result;
		}

		public CftResult(Exception exception) {
			_exception = exception;
		}

		public CftResult(T result, Exception exception) {
			_result = result;
			_exception = exception;
		}

		public CftResult(T result, Exception exception, string warning) {
			_result = result;
			_exception = exception;
			_warning = warning;
		}

		/// <summary>
		/// Leaves Result at default(T).
		/// </summary>
		public CftResult(Exception exception, string warning) {
			_exception = exception;
			_warning = warning;
		}

		/// <summary>
		/// This is a flag that can be set to indicate that the result was a success but there was a warning that should be
		/// logged and presented to the user.
		/// </summary>
		public string Warning {
			get { return _warning; }
			set { _warning = value; }
		}

		public string UserString {
			get {
				return _userString;
			}
			set {
				_userString = value;
			}
		}

		public string Url {
			get {
				return _url;
			}
			set {
				_url = value;
			}
		}

		public T Result {
			get {
				return _result;
			}
			set {
				_result = value;
			}
		}

		public Exception Exception {
			get {
				return _exception;
			}
			set {
				_exception = value;
			}
		}
		#endregion Properties

		#region Methods

		public bool Success {
			get {
				return _exception == null;
			}
		}

		public bool HasWarning {
			get {
				// Only the empty string counts as no warning. Setting Warning to null makes this
				// true.
				return _warning != "";
			}
		}

		public bool Failure {
			get {
				return _exception != null;
			}
		}

		#endregion Methods

	}
}

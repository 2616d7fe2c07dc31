using System.Collections;
using System.Collections.Generic;

namespace DorvaDex {
	/// <summary>
	/// Contains logic for reporting errors.
	/// 
	/// This is static legacy system for sending assetbundle and network errors to the server for reporting.
	/// 
	/// By its static nature, this doesn't conform to normal logging or reporting techniques, and should
	/// be deprecated and removed in the future in favor of a more generalized reporting solution.
	/// </summary>
	public class ErrorReporting {

		//======================
		// Constructor and Nested Classes
		//======================

		/// <summary>
		/// Error codes for logging.
		/// These are static 'Enums' for systems which don't support enums.
		/// </summary>
		public class Code {
			/// <summary>
			/// Unknown error types.
			/// </summary>
			public const int UNKNOWN = 0;

			/// <summary>
			/// AssetBundle loading error.
			/// </summary>
			public const int ASSET_BUNDLE_ERROR = 1;
			/// <summary>
			/// Network error.
			/// </summary>
			public const int NETWORK_ERROR = 2;
		}

		private struct ErrorData {
			public int code;
			public int intData;
			public string stringData;

			public override string ToString() {
				// stringData is inserted without escaping, so a quote or backslash in it yields
				// invalid JSON.
				return string.Format("{{\"code\":{0},\"intData\":{1},\"stringData\":\"{2}\"}}", code, intData, stringData);
			}
		}

		//======================
		// Public Methods
		//======================
		private static List<ErrorData> reportedErrors = new List<ErrorData>();

		/// <summary>
		/// Reports the error to the server.
		/// </summary>
		/// <param name="code">Code to use when sending the error. See ErrorReporting.Code.</param>
		/// <param name="intData">Extra integer data to help identify the error. Possibly an error code.
		/// Varies depending on the error code used.</param>
		/// <param name="stringData">Extra string data to help identify the error. Possibly an error message.</param>
		public static void ReportError(int code, int intData, string stringData) {
			reportedErrors.Add(new ErrorData() {
				code = code,
				intData = intData,
				stringData = stringData
			});
		}

		/// <summary>
		/// Check if there are any reported errors in the system.
		/// </summary>
		/// <value><c>true</c> if has errors; otherwise, <c>false</c>.</value>
		public static bool HasErrors {
			get {
				return reportedErrors.Count > 0;
			}
		}

		/// <summary>
		/// Pops errors from the static list so that they are not reported again.
		/// </summary>
		/// <returns>List of errors.</returns>
		public static IList PopErrors() {
			// The errors are copied out before clearing, so the caller owns the returned list and
			// later reports start a fresh queue.
			var errors = new List<ErrorData>();
			errors.AddRange(reportedErrors);
			reportedErrors.Clear();
			return errors;
		}

		/// <summary>
		/// Restores errors to the error queue.
		/// </summary>
		/// <param name="errors">List of errors.</param>
		public static void PushErrors(IList errors) {
			// Each entry is cast to ErrorData, so only lists returned by PopErrors can be pushed
			// back; other element types throw.
			foreach (ErrorData error in errors) {
				reportedErrors.Add(error);
			}
		}

		/// <summary>
		/// Return the JSON string representing the error list to send to server.
		/// </summary>
		/// <returns>JSON string.</returns>
		public static string JSONString() {
			string[] errors = new string[reportedErrors.Count];
			for (int i = 0; i < reportedErrors.Count; i++) {
				errors[i] = reportedErrors[i].ToString();
			}
			// With no errors this gives "[]".
			string jsonString = string.Format("[{0}]", string.Join(",", errors));
			return jsonString;
		}
	}
} // namespace DorvaDex

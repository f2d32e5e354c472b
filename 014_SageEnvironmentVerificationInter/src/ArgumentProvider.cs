using System;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;

using Sage.Environment.Verification.ObjectModel;

namespace Sage.Environment.Verification.Internal
{
	/// <summary>
	/// Provides values for named arguments.
	/// </summary>
	internal class ArgumentProvider : MarshalByRefObject, IArgumentProvider
	{
		#region Construction

		/// <summary>
		/// Initializes a new instance of the ArgumentProvider class.
		/// </summary>
		public ArgumentProvider()
			: this(new System.Collections.Generic.List<String>().AsReadOnly())
		{
		}

		/// <summary>
		/// Initializes a new instance of the ArgumentProvider class.
		/// </summary>
		public ArgumentProvider(ReadOnlyCollection<String> supplementalArguments)
		{
			// The collection is replaced, never edited in place, by the add and remove methods.
			_supplementalArguments = supplementalArguments;
		}

		/// <summary>
		/// Causes the current object to be initialized for unlimited lifetime by returning
		/// a null lease.
		/// </summary>
		/// <returns>
		/// null.
		/// </returns>
		public override object InitializeLifetimeService()
		{
			// Return null to indicate that the current object should be initialized for unlimited
			// lifetime.
			return null;
		}


		#endregion

		#region IArgumentProvider Members

		/// <summary>
		/// Gets a value for a string argument by reading it from the application's command line
		/// or from the supplemental arguments.
		/// </summary>
		/// <param name="argumentName">
		/// The name of the argument.
		/// </param>
		/// <param name="promptCaption">
		/// Text to use for the caption of the prompt.
		/// </param>
		/// <param name="promptMessage">
		/// Text to use for the message of the prompt.
		/// </param>
		/// <param name="controlLabel">
		/// Text to use for the label of the control in the prompt.
		/// </param>
		/// <returns>
		/// Requested value.
		/// </returns>
		/// <remarks>
		/// This method is exposed to client code through the IArgumentProvider interface.
		/// </remarks>
		public virtual string GetStringArgument(
			string argumentName, string promptCaption, string promptMessage, string controlLabel)
		{
			bool argumentProvided;

			string argumentValue = GetStringArgument(
				argumentName, promptCaption, promptMessage, controlLabel, out argumentProvided);

			if (argumentProvided == false)
			{
				// A missing value and an empty value such as "/p:Name=" are both treated as not
				// provided and raise this exception.
				throw new ArgumentNotProvidedException(string.Format(
					CultureInfo.CurrentCulture, Strings.Exception_MissingArgumentFormat, argumentName));
			}

			return argumentValue;
		}

		/// <summary>
		/// Gets a string argument by reading it from the application's command line
		/// or from the supplemental arguments, matched against the specified list of choices.
		/// </summary>
		/// <param name="argumentName">
		/// The name of the argument.
		/// </param>
		/// <param name="promptCaption">
		/// Text to use for the caption of the prompt.
		/// </param>
		/// <param name="promptMessage">
		/// Text to use for the message of the prompt.
		/// </param>
		/// <param name="controlLabel">
		/// Text to use for the label of the control in the prompt.
		/// </param>
		/// <param name="choices">
		/// The possible values for the argument.
		/// </param>
		/// <returns>
		/// Selected value.
		/// </returns>
		/// <remarks>
		/// This method is exposed to client code through the IArgumentProvider interface.
		/// </remarks>
		public virtual string GetChoiceArgument(
			string argumentName, string promptCaption, string promptMessage, string controlLabel,
			string[] choices)
		{
			bool argumentProvided;

			string argumentValue = GetChoiceArgument(
				argumentName, promptCaption, promptMessage, controlLabel, choices, out argumentProvided);

			if (argumentProvided == false)
			{
				// A value that matches none of the choices also counts as not provided here.
				throw new ArgumentNotProvidedException(string.Format(
					CultureInfo.CurrentCulture, Strings.Exception_MissingArgumentFormat, argumentName));
			}

			return argumentValue;
		}

		/// <summary>
		/// Gets a value for a Boolean argument by reading it from the application's command line
		/// or from the supplemental arguments.
		/// </summary>
		/// <param name="argumentName">
		/// The name of the argument.
		/// </param>
		/// <param name="promptCaption">
		/// Text to use for the caption of the prompt.
		/// </param>
		/// <param name="promptMessage">
		/// Text to use for the message of the prompt.
		/// </param>
		/// <returns>
		/// Requested value.
		/// </returns>
		/// <remarks>
		/// This method is exposed to client code through the IArgumentProvider interface.
		/// </remarks>
		public virtual bool GetBooleanArgument(string argumentName, string promptCaption, string promptMessage)
		{
			bool argumentProvided;

			bool argumentValue = GetBooleanArgument(
				argumentName, promptCaption, promptMessage, out argumentProvided);

			if (argumentProvided == false)
			{
				throw new ArgumentNotProvidedException(string.Format(
					CultureInfo.CurrentCulture, Strings.Exception_MissingArgumentFormat, argumentName));
			}

			return argumentValue;
		}

		/// <summary>
		/// Add a collection of supplemental arguments.
		/// </summary>
		/// <param name="arguments">
		/// Collection of supplemental arguments.
		/// </param>
		/// <remarks>
		/// This method is exposed to client code through the IArgumentProvider interface.
		/// </remarks>
		public void AddSupplementalArguments(ReadOnlyCollection<string> arguments)
		{
			foreach (string argument in arguments)
			{
				// Duplicates are checked before anything changes, so a rejected call leaves the
				// current arguments as they were.
				if (_supplementalArguments.Contains(argument))
				{
					throw new ArgumentException();
				}
			}

			// New arguments go after the existing ones. Lookup takes the first match, so for the
			// same name an earlier entry wins.
			string[] newSupplementalArgumentsArray =
				new String[_supplementalArguments.Count + arguments.Count];

			_supplementalArguments.CopyTo(newSupplementalArgumentsArray, 0);
			arguments.CopyTo(newSupplementalArgumentsArray, _supplementalArguments.Count);

			_supplementalArguments = Array.AsReadOnly(newSupplementalArgumentsArray);
		}

		/// <summary>
		/// Remove a collection of supplemental arguments.
		/// </summary>
		/// <param name="arguments">
		/// Collection of supplemental arguments.
		/// </param>
		/// <remarks>
		/// This method is exposed to client code through the IArgumentProvider interface.
		/// </remarks>
		public void RemoveSupplementalArguments(ReadOnlyCollection<string> arguments)
		{
			foreach (string argument in arguments)
			{
				// Every argument to remove must be present. If any is missing, nothing is removed.
				if (!_supplementalArguments.Contains(argument))
				{
					throw new ArgumentException();
				}
			}

			System.Collections.Generic.List<String> argList =
				new System.Collections.Generic.List<string>();

			foreach (string argument in _supplementalArguments)
			{
				// Entries must match exactly, including case, and every copy of a matching entry
				// is dropped.
				if (!arguments.Contains(argument))
				{
					argList.Add(argument);
				}
			}

			_supplementalArguments = argList.AsReadOnly();
		}

		#endregion

		#region Protected Methods

		/// <summary>
		///  Gets a string argument by reading it from the application's command line
		///  or from the supplemental arguments.
		/// </summary>
		/// <param name="argumentName">
		/// The name of the argument.
		/// </param>
		///	<param name="promptCaption">
		///	Text to use for the caption of the prompt.
		/// </param>
		/// <param name="promptMessage">
		/// Text to use for the message of the prompt.
		/// </param>
		///	<param name="controlLabel">
		///	Text to use for the label of the control in the prompt.
		///	</param>
		/// <param name="argumentProvided">
		/// True if a non-empty argument value was found; otherwise, false.
		/// </param>
		/// <returns>
		/// Requested value.
		/// </returns>
		protected string GetStringArgument(
			string argumentName, string promptCaption, string promptMessage, string controlLabel, out bool argumentProvided)
		{
			argumentProvided = false;
			string result = ReadArgumentFromCommandLine(argumentName);
			if (!String.IsNullOrEmpty(result))
			{
				argumentProvided = true;
			}
			return result;
		}

		/// <summary>
		/// Gets a string argument by reading it from the application's command line
		/// or from the supplemental arguments, matched against the specified list of choices.
		/// </summary>
		/// <param name="argumentName">
		/// The name of the argument.
		/// </param>
		///	<param name="promptCaption">
		///	Text to use for the caption of the prompt.
		/// </param>
		/// <param name="promptMessage">
		/// Text to use for the message of the prompt.
		/// </param>
		///	<param name="controlLabel">
		///	Text to use for the label of the control in the prompt.
		///	</param>
		/// <param name="choices">
		/// The possible values for the argument.
		/// </param>
		/// <param name="argumentProvided">
		/// True if a non-empty argument value was found; otherwise, false.
		/// </param>
		/// <returns>
		/// Selected value.
		/// </returns>
		protected virtual string GetChoiceArgument(
			string argumentName, string promptCaption, string promptMessage, string controlLabel, string[] choices,
			out bool argumentProvided)
		{
			argumentProvided = false;
			string result = ReadArgumentFromCommandLine(argumentName);
			// Matching is case-insensitive and invariant, and the returned value uses the spelling
			// from choices. For example, "yes" against {"Yes","No"} returns "Yes". A value not in
			// the list becomes null. When choices is null, the raw value is returned unchanged.
			if (!String.IsNullOrEmpty(result) && choices != null)
			{
				int argumentIndex = Array.FindIndex<string>(choices, delegate(string value)
				{
					return String.Equals(value, result, StringComparison.InvariantCultureIgnoreCase);
				});

				if (argumentIndex != -1)
				{
					result = choices[argumentIndex];
				}
				else
				{
					result = null;
				}
			}
			if (!String.IsNullOrEmpty(result))
			{
				argumentProvided = true;
			}
			return result;
		}

		/// <summary>
		/// Gets a Boolean argument by reading it from the application's command line
		/// or from the supplemental arguments.
		/// </summary>
		/// <param name="argumentName">
		/// The name of the argument.
		/// </param>
		///	<param name="promptCaption">
		///	Text to use for the caption of the prompt.
		/// </param>
		/// <param name="promptMessage">
		/// Text to use for the message of the prompt.
		/// </param>
		/// <param name="argumentProvided">
		/// True if a non-empty argument value was found; otherwise, false.
		/// </param>
		/// <returns>
		/// Requested value.
		/// </returns>
		protected bool GetBooleanArgument(string argumentName, string promptCaption, string promptMessage, out bool argumentProvided)
		{
			argumentProvided = false;
			bool result = false;
			string stringResult = ReadArgumentFromCommandLine(argumentName);
			if (!String.IsNullOrEmpty(stringResult))
			{
				// Boolean.Parse accepts only true or false in any case, with surrounding
				// whitespace. Any other text throws FormatException instead of being reported as
				// not provided.
				result = Boolean.Parse(stringResult);
				argumentProvided = true;
			}
			return result;
		}

		#endregion

		private string ReadArgumentFromCommandLine(string argumentName)
		{
			string argumentValue = null;

			string[] commandLineArgs = System.Environment.GetCommandLineArgs();
			foreach (string arg in commandLineArgs)
			{
				// Arguments take the form /p:Name=value, and the prefix and name match
				// case-insensitively. Because "=" is part of the prefix, "/p:Path=" does not match
				// "/p:PathX=". The first match wins.
				if (arg.StartsWith("/p:" + argumentName + "=", StringComparison.InvariantCultureIgnoreCase))
				{
					// The value is everything after the first '=', with quotes trimmed only at the
					// ends. For example, /p:Dir="C:\a=b" yields C:\a=b.
					argumentValue = arg.Substring(arg.IndexOf('=') + 1).Trim(new char[] { '"' });
					break;
				}
			}

			// Supplemental arguments are searched only when the command line gives no value or an
			// empty one, so a non-empty command-line value always takes precedence.
			if (string.IsNullOrEmpty(argumentValue) && _supplementalArguments != null)
			{
				foreach (string arg in _supplementalArguments)
				{
					if (arg.StartsWith("/p:" + argumentName + "=",
						StringComparison.InvariantCultureIgnoreCase))
					{
						argumentValue = 
							arg.Substring(arg.IndexOf('=') + 1).Trim(new char[] { '"' });
						break;
					}
				}
			}

			return argumentValue;
		}

		private ReadOnlyCollection<String> _supplementalArguments;
	}
}

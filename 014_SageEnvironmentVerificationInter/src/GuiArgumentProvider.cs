/*
 * Resolves check and fixer arguments by first trying the base ArgumentProvider's sources. When
 * nothing was supplied, it shows a dialog owned by the given control. Each prompt is marshalled
 * onto the owner's UI thread through OnOwnerThread, so a caller on a worker thread blocks until
 * the user answers.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows.Forms;

namespace Sage.Environment.Verification.Internal
{
    /// <summary>
    /// Answers from "/p:" and the supplemental arguments like ArgumentProvider, and otherwise asks
    /// the user on the owner window's thread; cancelling the prompt throws ScanOperationCancelledException.
    /// </summary>
    internal sealed class GuiArgumentProvider : ArgumentProvider
    {
        public GuiArgumentProvider(Control owner)
        {
            _owner = owner;
        }

        public GuiArgumentProvider(Control owner, ReadOnlyCollection<string> supplementalArguments)
            : base(supplementalArguments)
        {
            _owner = owner;
        }

        public override string GetStringArgument(string argumentName, string promptCaption, string promptMessage, string controlLabel)
        {
            bool argumentProvided;
            // The base overload reports through argumentProvided whether the name was found; the
            // user is asked only when it was not.
            string argumentValue = GetStringArgument(argumentName, promptCaption, promptMessage, controlLabel, out argumentProvided);
            if (!argumentProvided)
            {
                argumentValue = Prompt(promptCaption, promptMessage, controlLabel);
            }
            return argumentValue;
        }

        public override string GetChoiceArgument(string argumentName, string promptCaption, string promptMessage, string controlLabel,
            string[] choices)
        {
            bool argumentProvided;
            string argumentValue = GetChoiceArgument(argumentName, promptCaption, promptMessage, controlLabel, choices, out argumentProvided);
            // Example: with choices {"Red", "Blue"} and the label "Colour", the prompt shows
            // "Colour (Red, Blue)". Typing "blue" matches case-insensitively and returns "Blue" as
            // spelled in the array, while typing "green" shows the prompt again. Cancelling leaves
            // the loop through the exception thrown by Prompt.
            while (!argumentProvided)
            {
                // The prompt is repeated until the answer is one of the choices.
                string answer = Prompt(promptCaption, promptMessage, controlLabel + " (" + string.Join(", ", choices) + ")");
                int index = Array.FindIndex(choices, delegate(string choice)
                {
                    return string.Equals(choice, answer, StringComparison.InvariantCultureIgnoreCase);
                });
                if (index != -1)
                {
                    argumentValue = choices[index];
                    argumentProvided = true;
                }
            }
            return argumentValue;
        }

        public override bool GetBooleanArgument(string argumentName, string promptCaption, string promptMessage)
        {
            bool argumentProvided;
            bool argumentValue = GetBooleanArgument(argumentName, promptCaption, promptMessage, out argumentProvided);
            if (!argumentProvided)
            {
                // The boxed DialogResult is unboxed here; Yes maps to true, No maps to false, and
                // Cancel ends the scan with ScanOperationCancelledException.
                DialogResult dialogResult = (DialogResult)OnOwnerThread(delegate
                {
                    return MessageBox.Show(_owner, promptMessage, promptCaption, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
                });
                if (dialogResult == DialogResult.Cancel)
                {
                    throw new ScanOperationCancelledException();
                }
                argumentValue = (dialogResult == DialogResult.Yes);
            }
            return argumentValue;
        }

        private string Prompt(string promptCaption, string promptMessage, string controlLabel)
        {
            return (string)OnOwnerThread(delegate
            {
                // The form is disposed whether it returns the input or throws on a result other
                // than OK.
                using (TextResponseForm form = new TextResponseForm(promptCaption, promptMessage, controlLabel))
                {
                    if (form.ShowDialog(_owner) != DialogResult.OK)
                    {
                        throw new ScanOperationCancelledException();
                    }
                    return form.UserInput;
                }
            });
        }

        /// <summary>
        /// Runs the prompt on the owner's thread; an exception it throws reaches the caller.
        /// </summary>
        private object OnOwnerThread(Func<object> prompt)
        {
            // On the owner's own thread the prompt runs directly. From any other thread, Invoke
            // blocks the caller until the prompt returns or throws.
            if (_owner.InvokeRequired)
            {
                try
                {
                    return _owner.Invoke(prompt);
                }
                catch (System.Reflection.TargetInvocationException exception)
                {
                    // Mono's Invoke wraps the prompt's exception.
                    throw exception.InnerException;
                }
            }
            return prompt();
        }

        private readonly Control _owner;
    }
}

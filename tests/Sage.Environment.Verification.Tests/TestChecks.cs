/*
 * Provides the check factory and checks that the verifier finds in this assembly. The assembly
 * attribute registers TestCheckFactory at Tier2. The factory returns three checks: one restricted
 * to the Activate execution context, one with no condition that passes with a string argument as
 * its text, and one whose Execute and both fallback result properties throw.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows.Forms;
using Sage.Environment.Verification;
using Sage.Environment.Verification.ObjectModel;

// The test assembly is also the check assembly that the verifier's probing finds.
[assembly: SystemCheckAssembly(typeof(Sage.Environment.Verification.Tests.TestCheckFactory), ExecutionTier.Tier2)]

namespace Sage.Environment.Verification.Tests
{
    public sealed class TestCheckFactory : ISystemCheckFactory
    {
        public ReadOnlyCollection<ISystemCheck> CreateSystemChecks()
        {
            // A new array and new check instances are built on each call, in this order:
            // activate-only, any-context, broken.
            return Array.AsReadOnly(new ISystemCheck[] { new ActivateOnlyCheck(), new AnyContextCheck(), new BrokenCheck() });
        }
    }

    [ExecutionContextCondition(ExecutionContext.Activate)]
    public sealed class ActivateOnlyCheck : SystemCheck
    {
        public ActivateOnlyCheck() : base("Tests", "Activate Only Check") { }

        protected override ISystemCheckResult DoExecute()
        {
            return SystemCheckResult.CreatePassResult(this, "passed");
        }
    }

    public sealed class AnyContextCheck : SystemCheck
    {
        public AnyContextCheck() : base("Tests", "Any Context Check") { }

        protected override ISystemCheckResult DoExecute()
        {
            // The result text is the provider's Answer value, so a test can see which argument
            // reached the check.
            return SystemCheckResult.CreatePassResult(this, ArgumentProvider.GetStringArgument("Answer", "c", "m", "l"));
        }
    }

    /// <summary>A check whose failure result itself throws, which stops the scan.</summary>
    public sealed class BrokenCheck : MarshalByRefObject, ISystemCheck
    {
        /// <summary>
        /// The id is the type's full name, so every instance shares it.
        /// </summary>
        public string Id { get { return GetType().FullName; } }
        public string Category { get { return "Tests"; } }
        public string Title { get { return "Broken Check"; } }
        /// <summary>
        /// Execute throws rather than returning, which sends any caller to the fallback results
        /// below, and those throw as well.
        /// </summary>
        public ISystemCheckResult Execute(IArgumentProvider argumentProvider) { throw new InvalidOperationException("check"); }
        public ISystemCheckResult UnhandledExceptionResult { get { throw new InvalidOperationException("broken result"); } }
        public ISystemCheckResult AbnormalTerminationResult { get { throw new InvalidOperationException("broken result"); } }
        public void HandleNavigationLink(Uri link, IWin32Window owner) { }
    }
}

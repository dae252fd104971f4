namespace ZenriNix.Tests;

/// <summary>The two console switches: the check lines, and the judgement that sets the exit code.</summary>
public class SelfCheckTests
{
    [Fact]
    public void Check_lines_all_pass_and_validator_accepts_them()
    {
        var lines = Validator.Evaluate();

        Assert.Equal(Listing.VerifyLogic(), lines);
        Assert.All(lines, line => Assert.StartsWith("PASS:", line));
        Assert.True(Validator.Evaluate(lines));
    }

    [Fact]
    public void Validator_refuses_a_fail_line()
    {
        Assert.False(Validator.Evaluate(["PASS: Free access", "FAIL: Advanced gate — Comp tweak should be blocked"]));
    }
}

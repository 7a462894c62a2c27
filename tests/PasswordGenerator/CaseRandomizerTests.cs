/*
 * Checks that RandomizeCase keeps all 200 letters of an uppercase string yet returns both upper
 * and lower case.
 */
using PasswordGenerator;
using Xunit;

namespace Tests.PasswordGenerator
{
	public class CaseRandomizerTests
	{
		[Fact]
		public void RandomizeCaseKeepsTheLettersAndMixesTheirCase()
		{
			string input = new string('a', 200);
			string result = CaseRandomizer.RandomizeCase(input.ToUpper());
			Assert.Equal(input, result.ToLower());
			Assert.Contains('a', result);
			Assert.Contains('A', result);
		}
	}
}

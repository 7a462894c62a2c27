/*
 * Defines five named letter-case options, numbered from zero upward in the order declared.
 */
namespace PasswordGenerator
{
	public enum CaseMode
	{
		LowerCase, UpperCase, MixedCase, RandomCase, RandomMixedCase
	}
}

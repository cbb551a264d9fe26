/*
 * Declares an empty State enum in the Configurations namespace.
 */
namespace Configurations {
	public enum State { }
}

/*
 * Declares an empty class with no members or behaviour.
 */
namespace websockets;

public class ActiveDirectoryService
{
}

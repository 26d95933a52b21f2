/*
 * Lets an object expose a readable and writable FileName string.
 */
namespace Vector.OBVETEC.Models.Parameter
{
	public interface IFileNameAspect
	{
		string FileName { get; set; }
	} // IFileNameAspect
} // namespace Vector.OBVETEC.Models.Parameter

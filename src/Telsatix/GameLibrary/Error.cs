/** @file   Error.cs
 *  @brief  表示错误
 */


namespace Telsatix.GameLibrary
{
/// <summary>
/// 表示错误 。
/// </summary>
public class Error
{
}

} // end namespace Telsatix.GameLibrary

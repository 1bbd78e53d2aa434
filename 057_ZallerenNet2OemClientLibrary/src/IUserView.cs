using System;
using System.Drawing;
namespace Zalleren.Net2.OemClientLibrary
{
	/// <summary>
	/// User view.
	/// </summary>
	public interface IUserView 
	{	
		/// <summary>
		/// Gets the name of the access level.
		/// </summary>
		/// <value>The name of the access level.</value>
		string AccessLevel { get; }
		
		/// <summary>
		/// Gets the access level identifier.
		/// </summary>
		/// <value>The access level identifier.</value>
		int AccessLevelId { get; }

		/// <summary>
		/// Gets the activation date.
		/// </summary>
		/// <value>The activation date.</value>
		DateTime ActivationDate { get; }

		/// <summary>
		/// Gets a value indicating whether this <see cref="IUserView"/> active.
		/// </summary>
		/// <value><c>true</c> if active; otherwise, <c>false</c>.</value>
		bool Active { get; }

		/// <summary>
		/// Gets the department.
		/// </summary>
		/// <value>The department.</value>
		string Department { get; }

		/// <summary>
		/// Gets the department identifier.
		/// </summary>
		/// <value>The department identifier.</value>
		int DepartmentId { get; }

		/// <summary>
		/// Gets the display name.
		/// </summary>
		/// <value>The display name.</value>
		string DisplayName { get; }

		/// <summary>
		/// Gets the first name.
		/// </summary>
		/// <value>The first name.</value>
		string FirstName { get; }

		/// <summary>
		/// Gets the name of the middle.
		/// </summary>
		/// <value>The name of the middle.</value>
		string MiddleName { get; }

		/// <summary>
		/// Gets the surname.
		/// </summary>
		/// <value>The surname.</value>
		string Surname { get; }

		/// <summary>
		/// Gets the user identifier.
		/// </summary>
		/// <value>The user identifier.</value>
		int UserId { get; }

		/// <summary>
		/// Gets the last area identifier.
		/// </summary>
		/// <value>The last area identifier.</value>
		int LastAreaId { get; }

		/// <summary>
		/// Gets the last area.
		/// </summary>
		/// <value>The last area.</value>
		string LastArea { get; }

		/// <summary>
		/// Gets the last access time.
		/// </summary>
		/// <value>The last access time.</value>
		DateTime LastAccessTime { get; }

		/// <summary>
		/// Gets a value indicating whether this <see cref="IUserView"/> anti passback user.
		/// </summary>
		/// <value><c>true</c> if anti passback user; otherwise, <c>false</c>.</value>
		bool AntiPassbackUser { get; }

		/// <summary>
		/// Gets a value indicating whether this <see cref="IUserView"/> alarm user.
		/// </summary>
		/// <value><c>true</c> if alarm user; otherwise, <c>false</c>.</value>
		bool AlarmUser { get; }

		/// <summary>
		/// Gets the picture.
		/// </summary>
		/// <value>The picture.</value>
		string Picture { get; }

		/// <summary>
		/// Gets the PIN.
		/// </summary>
		/// <value>The PIN.</value>
		string PIN { get; }

		/// <summary>
		/// Gets the telephone.
		/// </summary>
		/// <value>The telephone.</value>
		string Telephone { get; }

		/// <summary>
		/// Gets the extension.
		/// </summary>
		/// <value>The extension.</value>
		string Extension { get; }

		/// <summary>
		/// Gets the expiry date.
		/// </summary>
		/// <value>The expiry date.</value>
		DateTime ExpiryDate { get; }

		/// <summary>
		/// Gets the fax.
		/// </summary>
		/// <value>The fax.</value>
		string Fax { get; }

		/// <summary>
		/// Gets the field1_100.
		/// </summary>
		/// <value>The field1_100.</value>
		string Field1_100 { get; }

		/// <summary>
		/// Gets the field2_100.
		/// </summary>
		/// <value>The field2_100.</value>
		string Field2_100 { get; }

		/// <summary>
		/// Gets the field3_50.
		/// </summary>
		/// <value>The field3_50.</value>
		string Field3_50 { get; }

		/// <summary>
		/// Gets the field4_50.
		/// </summary>
		/// <value>The field4_50.</value>
		string Field4_50 { get; }

		/// <summary>
		/// Gets the field5_50.
		/// </summary>
		/// <value>The field5_50.</value>
		string Field5_50 { get; }

		/// <summary>
		/// Gets the field6_50.
		/// </summary>
		/// <value>The field6_50.</value>
		string Field6_50 { get; }

		/// <summary>
		/// Gets the field7_50.
		/// </summary>
		/// <value>The field7_50.</value>
		string Field7_50 { get; }

		/// <summary>
		/// Gets the field8_50.
		/// </summary>
		/// <value>The field8_50.</value>
		string Field8_50 { get; }

		/// <summary>
		/// Gets the field9_50.
		/// </summary>
		/// <value>The field9_50.</value>
		string Field9_50 { get; }

		/// <summary>
		/// Gets the field10_50.
		/// </summary>
		/// <value>The field10_50.</value>
		string Field10_50 { get; }

		/// <summary>
		/// Gets the field11_50.
		/// </summary>
		/// <value>The field11_50.</value>
		string Field11_50 { get; }

		/// <summary>
		/// Gets the field12_50.
		/// </summary>
		/// <value>The field12_50.</value>
		string Field12_50 { get; }

		/// <summary>
		/// Gets the field13_ memo.
		/// </summary>
		/// <value>The field13_ memo.</value>
		string Field13_Memo { get; }

		/// <summary>
		/// Gets the field14_50.
		/// </summary>
		/// <value>The field14_50.</value>
		string Field14_50 { get; }

		/// <summary>
		/// Gets the user image.
		/// </summary>
		/// <value>The user image.</value>
		Image UserImage { get; }

		/// <summary>
		/// Gets the user GUID.
		/// </summary>
		/// <value>The user GUID.</value>
		Guid UserGuid { get; }

		/// <summary>
		/// Gets the last updated.
		/// </summary>
		/// <value>The last updated.</value>
		DateTime LastUpdated { get; }

		/// <summary>
		/// Gets a value indicating whether this <see cref="IUserView"/> global.
		/// </summary>
		/// <value><c>true</c> if global; otherwise, <c>false</c>.</value>
		bool Global { get; }

		/// <summary>
		/// Gets the name of the user.
		/// </summary>
		/// <value>The name of the user.</value>
		string UserName { get; }
	}
}

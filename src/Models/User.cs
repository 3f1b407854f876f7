/*
 * Holds one directory user account: a required string id, creation and modification stamps kept as
 * raw strings, an optional enabled flag and an optional logon count. The parameter constructor
 * rejects only a null id. Every other value may stay null, which ToJson omits and ToString prints
 * as an empty value. Equals and GetHashCode cover all five fields, and an unset nullable field
 * matches only another unset one.
 */
using System;
using System.Linq;
using System.IO;
using System.Text;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace WELTERIA.Core.Models {
  /// <summary>
  /// Id is serialized under the lowercase key "id", while every other member keeps its property
  /// name, so ToJson output has "id" next to "AdCreated" and the other keys.
  /// </summary>
  [DataContract]
  public class User :  IEquatable<User>
  {
    /// <summary>
    /// Default Constructor
    /// </summary>
    public User() { }


    /// <summary>
    /// Initializes a new instance of the <see cref="User" />class.
    /// </summary>
    /// <param name="Id">Id (required).</param>
    /// <param name="AdCreated">AdCreated.</param>
    /// <param name="AdModified">AdModified.</param>
    /// <param name="AdEnabled">AdEnabled.</param>
    /// <param name="AdLogonCount">AdLogonCount.</param>
    public User(string Id = null, string AdCreated = null, string AdModified = null, bool? AdEnabled = null, int? AdLogonCount = null)
    {
      // to ensure "Id" is required (not null)
      if (Id == null) {
        // Id is the only required value, and the exception is thrown before any field is assigned.
        throw new InvalidDataException("Id is a required property for User and cannot be null");
      }
      else {
        this.Id = Id;
      }
      this.AdCreated = AdCreated;
      this.AdModified = AdModified;
      // AdEnabled and AdLogonCount are nullable, so a missing value stays null rather than
      // becoming false or 0.
      this.AdEnabled = AdEnabled;
      this.AdLogonCount = AdLogonCount;
    }
    
    /// <summary>
    /// Gets or Sets Id
    /// </summary>
    [DataMember(Name="id")]
    public string Id { get; set; }

    /// <summary>
    /// Gets or Sets AdCreated
    /// </summary>
    [DataMember(Name="AdCreated")]
    public string AdCreated { get; set; }

    /// <summary>
    /// Gets or Sets AdModified
    /// </summary>
    [DataMember(Name="AdModified")]
    public string AdModified { get; set; }

    /// <summary>
    /// Gets or Sets AdEnabled
    /// </summary>
    [DataMember(Name="AdEnabled")]
    public bool? AdEnabled { get; set; }

    /// <summary>
    /// Gets or Sets AdLogonCount
    /// </summary>
    [DataMember(Name="AdLogonCount")]
    public int? AdLogonCount { get; set; }
    
    /// <summary>
    /// Returns the string presentation of the object
    /// </summary>
    /// <returns>String presentation of the object</returns>
    public override string ToString()
    {
      var sb = new StringBuilder();
      sb.Append("class User {\n");
      sb.Append("  Id: ").Append(Id).Append("\n");
      sb.Append("  AdCreated: ").Append(AdCreated).Append("\n");
      sb.Append("  AdModified: ").Append(AdModified).Append("\n");
      // Appending a bool? writes True or False, or nothing when it is null. AdLogonCount likewise
      // prints its number, such as 12, or nothing.
      sb.Append("  AdEnabled: ").Append(AdEnabled).Append("\n");
      sb.Append("  AdLogonCount: ").Append(AdLogonCount).Append("\n");
      sb.Append("}\n");
      return sb.ToString();
    }
  
    /// <summary>
    /// Returns the JSON string presentation of the object
    /// </summary>
    /// <returns>JSON string presentation of the object</returns>
    public string ToJson()
    {
      // Null properties, including an unset AdEnabled or AdLogonCount, are left out of the JSON. A
      // false flag or a count of 0 is still written.
      return JsonConvert.SerializeObject(this, Formatting.Indented, new JsonSerializerSettings {
        NullValueHandling = NullValueHandling.Ignore
      });
    }

    /// <summary>
    /// Returns true if objects are equal
    /// </summary>
    /// <param name="obj">Object to be compared</param>
    /// <returns>Boolean</returns>
    public override bool Equals(object obj)
    {
      if (obj == null) return false;
      if (ReferenceEquals(this, obj)) return true;
      // The exact type check keeps a subclass instance unequal to a plain User.
      if (obj.GetType() != GetType()) return false;
      return Equals((User)obj);
    }

    /// <summary>
    /// Returns true if User instances are equal
    /// </summary>
    /// <param name="other">Instance of User to be compared</param>
    /// <returns>Boolean</returns>
    public bool Equals(User other)
    {
      if (other == null) return false;
      if (ReferenceEquals(this, other)) return true;
          
      // For the nullable fields, == is lifted: two nulls are equal, null never equals a value, and
      // two values compare by value. So an AdEnabled of false and an unset AdEnabled differ.
      return 
        (
          this.Id == other.Id ||
          this.Id != null &&
          this.Id.Equals(other.Id)
        ) && 
        (
          this.AdCreated == other.AdCreated ||
          this.AdCreated != null &&
          this.AdCreated.Equals(other.AdCreated)
        ) && 
        (
          this.AdModified == other.AdModified ||
          this.AdModified != null &&
          this.AdModified.Equals(other.AdModified)
        ) && 
        (
          this.AdEnabled == other.AdEnabled ||
          this.AdEnabled != null &&
          this.AdEnabled.Equals(other.AdEnabled)
        ) && 
        (
          this.AdLogonCount == other.AdLogonCount ||
          this.AdLogonCount != null &&
          this.AdLogonCount.Equals(other.AdLogonCount)
        );
    }

    /// <summary>
    /// Gets the hash code
    /// </summary>
    /// <returns>Hash code</returns>
    public override int GetHashCode()
    {
      unchecked // Overflow is fine, just wrap
      {
        int hash = 41;
        if (this.Id != null)
          hash = hash * 59 + this.Id.GetHashCode();
        if (this.AdCreated != null)
          hash = hash * 59 + this.AdCreated.GetHashCode();
        if (this.AdModified != null)
          hash = hash * 59 + this.AdModified.GetHashCode();
        // A nullable's hash is its value's hash, and the field is skipped entirely when null. With
        // only Id set to a string hashing to 2, the result is 41 * 59 + 2 = 2421.
        if (this.AdEnabled != null)
          hash = hash * 59 + this.AdEnabled.GetHashCode();
        if (this.AdLogonCount != null)
          hash = hash * 59 + this.AdLogonCount.GetHashCode();
        return hash;
      }
    }

    #region Operators

    /// <summary>
    /// Equals
    /// </summary>
    public static bool operator ==(User left, User right)
    {
      // Object.Equals handles null on either side before calling Equals(object).
      return Object.Equals(left, right);
    }

    /// <summary>
    /// Not Equals
    /// </summary>
    public static bool operator !=(User left, User right)
    {
      return !Object.Equals(left, right);
    }

    #endregion Operators

  }

}

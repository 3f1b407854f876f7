/*
 * Holds the operating system facts of one machine as nine string fields, each serialized under its
 * data-contract name. The parameter constructor rejects a null manufacturer, family, name or
 * architecture and stores the other fields as given. The parameterless constructor and the
 * property setters make no checks. ToString and ToJson render the current field values. Equals,
 * GetHashCode and the == and != operators all compare the same nine fields, so two instances built
 * from identical strings are equal and hash alike.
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
  /// Because the class carries DataContract, both the data-contract serializer and Json.NET
  /// serialize only members marked DataMember, under the Name given on each; here every Name
  /// matches its property name.
  /// </summary>
  [DataContract]
  public class OperatingSystem :  IEquatable<OperatingSystem>
  {
    /// <summary>
    /// Default Constructor
    /// </summary>
    public OperatingSystem() { }


    /// <summary>
    /// Initializes a new instance of the <see cref="OperatingSystem" />class.
    /// </summary>
    /// <param name="OsManufacturer">OsManufacturer (required).</param>
    /// <param name="OsFamily">OsFamily (required).</param>
    /// <param name="OsName">OsName (required).</param>
    /// <param name="OsLanguage">OsLanguage.</param>
    /// <param name="OsArchicetureBits">OsArchicetureBits (required).</param>
    /// <param name="OsInstallDate">OsInstallDate.</param>
    /// <param name="OsServicePackMajorVersion">OsServicePackMajorVersion.</param>
    /// <param name="OsServicePackMinorVersion">OsServicePackMinorVersion.</param>
    /// <param name="OsSku">OsSku.</param>
    public OperatingSystem(string OsManufacturer = null, string OsFamily = null, string OsName = null, string OsLanguage = null, string OsArchicetureBits = null, string OsInstallDate = null, string OsServicePackMajorVersion = null, string OsServicePackMinorVersion = null, string OsSku = null)
    {
      // to ensure "OsManufacturer" is required (not null)
      if (OsManufacturer == null) {
        // The checks run in parameter order. When several required values are null, the exception
        // names only the first of them, for example OsManufacturer before OsFamily, and no object
        // is produced.
        throw new InvalidDataException("OsManufacturer is a required property for OperatingSystem and cannot be null");
      }
      else {
        this.OsManufacturer = OsManufacturer;
      }
      // to ensure "OsFamily" is required (not null)
      if (OsFamily == null) {
        throw new InvalidDataException("OsFamily is a required property for OperatingSystem and cannot be null");
      }
      else {
        this.OsFamily = OsFamily;
      }
      // to ensure "OsName" is required (not null)
      if (OsName == null) {
        throw new InvalidDataException("OsName is a required property for OperatingSystem and cannot be null");
      }
      else {
        this.OsName = OsName;
      }
      // to ensure "OsArchicetureBits" is required (not null)
      if (OsArchicetureBits == null) {
        // OsArchicetureBits is kept as a string, so the only rule applied to it is that it is not
        // null; no numeric form is checked.
        throw new InvalidDataException("OsArchicetureBits is a required property for OperatingSystem and cannot be null");
      }
      else {
        this.OsArchicetureBits = OsArchicetureBits;
      }
      // The five optional values are copied without checks. Each may stay null, and ToJson then
      // leaves it out of the output.
      this.OsLanguage = OsLanguage;
      this.OsInstallDate = OsInstallDate;
      this.OsServicePackMajorVersion = OsServicePackMajorVersion;
      this.OsServicePackMinorVersion = OsServicePackMinorVersion;
      this.OsSku = OsSku;
    }
    
    /// <summary>
    /// Gets or Sets OsManufacturer
    /// </summary>
    [DataMember(Name="OsManufacturer")]
    public string OsManufacturer { get; set; }

    /// <summary>
    /// Gets or Sets OsFamily
    /// </summary>
    [DataMember(Name="OsFamily")]
    public string OsFamily { get; set; }

    /// <summary>
    /// Gets or Sets OsName
    /// </summary>
    [DataMember(Name="OsName")]
    public string OsName { get; set; }

    /// <summary>
    /// Gets or Sets OsLanguage
    /// </summary>
    [DataMember(Name="OsLanguage")]
    public string OsLanguage { get; set; }

    /// <summary>
    /// Gets or Sets OsArchicetureBits
    /// </summary>
    [DataMember(Name="OsArchicetureBits")]
    public string OsArchicetureBits { get; set; }

    /// <summary>
    /// Gets or Sets OsInstallDate
    /// </summary>
    [DataMember(Name="OsInstallDate")]
    public string OsInstallDate { get; set; }

    /// <summary>
    /// Gets or Sets OsServicePackMajorVersion
    /// </summary>
    [DataMember(Name="OsServicePackMajorVersion")]
    public string OsServicePackMajorVersion { get; set; }

    /// <summary>
    /// Gets or Sets OsServicePackMinorVersion
    /// </summary>
    [DataMember(Name="OsServicePackMinorVersion")]
    public string OsServicePackMinorVersion { get; set; }

    /// <summary>
    /// Gets or Sets OsSku
    /// </summary>
    [DataMember(Name="OsSku")]
    public string OsSku { get; set; }

    /// <summary>
    /// Returns the string presentation of the object
    /// </summary>
    /// <returns>String presentation of the object</returns>
    public override string ToString()
    {
      // Builds a fixed-order, multi-line dump with one "Name: value" line per field. A null field
      // appends nothing, so it shows as its label followed by nothing, for example "  OsLanguage:
      // " when OsLanguage is null.
      var sb = new StringBuilder();
      sb.Append("class OperatingSystem {\n");
      sb.Append("  OsManufacturer: ").Append(OsManufacturer).Append("\n");
      sb.Append("  OsFamily: ").Append(OsFamily).Append("\n");
      sb.Append("  OsName: ").Append(OsName).Append("\n");
      sb.Append("  OsLanguage: ").Append(OsLanguage).Append("\n");
      sb.Append("  OsArchicetureBits: ").Append(OsArchicetureBits).Append("\n");
      sb.Append("  OsInstallDate: ").Append(OsInstallDate).Append("\n");
      sb.Append("  OsServicePackMajorVersion: ").Append(OsServicePackMajorVersion).Append("\n");
      sb.Append("  OsServicePackMinorVersion: ").Append(OsServicePackMinorVersion).Append("\n");
      sb.Append("  OsSku: ").Append(OsSku).Append("\n");
      sb.Append("}\n");
      return sb.ToString();
    }
  
    /// <summary>
    /// Returns the JSON string presentation of the object
    /// </summary>
    /// <returns>JSON string presentation of the object</returns>
    public string ToJson()
    {
      // Json.NET writes indented JSON and, with NullValueHandling.Ignore, omits every property
      // whose value is null. An instance with only the four required fields set yields an object
      // with just those four keys.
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
      // Null and reference checks come first. The exact GetType comparison then makes an instance
      // of a derived type unequal to a plain OperatingSystem, even with the same fields, before
      // the cast hands off to the typed overload.
      if (obj == null) return false;
      if (ReferenceEquals(this, obj)) return true;
      if (obj.GetType() != GetType()) return false;
      return Equals((OperatingSystem)obj);
    }

    /// <summary>
    /// Returns true if OperatingSystem instances are equal
    /// </summary>
    /// <param name="other">Instance of OperatingSystem to be compared</param>
    /// <returns>Boolean</returns>
    public bool Equals(OperatingSystem other)
    {
      // This null test goes through the overloaded == operator, which calls Object.Equals. That
      // call returns false for a null right side without calling back into this method, so there
      // is no recursion.
      if (other == null) return false;
      if (ReferenceEquals(this, other)) return true;
          
      // A field matches when both sides are null or both hold the same characters. String ==
      // compares by ordinal value and also covers the null-null case, and the following Equals
      // call is reached only when this side is non-null. The comparison is case-sensitive, so
      // "Windows" and "windows" differ.
      return 
        (
          this.OsManufacturer == other.OsManufacturer ||
          this.OsManufacturer != null &&
          this.OsManufacturer.Equals(other.OsManufacturer)
        ) && 
        (
          this.OsFamily == other.OsFamily ||
          this.OsFamily != null &&
          this.OsFamily.Equals(other.OsFamily)
        ) && 
        (
          this.OsName == other.OsName ||
          this.OsName != null &&
          this.OsName.Equals(other.OsName)
        ) && 
        (
          this.OsLanguage == other.OsLanguage ||
          this.OsLanguage != null &&
          this.OsLanguage.Equals(other.OsLanguage)
        ) && 
        (
          this.OsArchicetureBits == other.OsArchicetureBits ||
          this.OsArchicetureBits != null &&
          this.OsArchicetureBits.Equals(other.OsArchicetureBits)
        ) && 
        (
          this.OsInstallDate == other.OsInstallDate ||
          this.OsInstallDate != null &&
          this.OsInstallDate.Equals(other.OsInstallDate)
        ) && 
        (
          this.OsServicePackMajorVersion == other.OsServicePackMajorVersion ||
          this.OsServicePackMajorVersion != null &&
          this.OsServicePackMajorVersion.Equals(other.OsServicePackMajorVersion)
        ) && 
        (
          this.OsServicePackMinorVersion == other.OsServicePackMinorVersion ||
          this.OsServicePackMinorVersion != null &&
          this.OsServicePackMinorVersion.Equals(other.OsServicePackMinorVersion)
        ) && 
        (
          this.OsSku == other.OsSku ||
          this.OsSku != null &&
          this.OsSku.Equals(other.OsSku)
        );
    }

    /// <summary>
    /// Gets the hash code
    /// </summary>
    /// <returns>Hash code</returns>
    public override int GetHashCode()
    {
      // unchecked lets the multiply-and-add wrap around the int range instead of throwing
      // OverflowException, whatever the project's overflow-check setting is.
      unchecked // Overflow is fine, just wrap
      {
        // Starts from 41. For each non-null field in declaration order, it multiplies by 59 and
        // adds that field's hash, and it skips null fields. For example, with only OsManufacturer
        // set to a string whose hash is 7, the result is 41 * 59 + 7 = 2426. Equal instances have
        // the same non-null fields holding equal strings, so they always get equal hashes, as
        // Dictionary and HashSet need.
        int hash = 41;
        if (this.OsManufacturer != null)
          hash = hash * 59 + this.OsManufacturer.GetHashCode();
        if (this.OsFamily != null)
          hash = hash * 59 + this.OsFamily.GetHashCode();
        if (this.OsName != null)
          hash = hash * 59 + this.OsName.GetHashCode();
        if (this.OsLanguage != null)
          hash = hash * 59 + this.OsLanguage.GetHashCode();
        if (this.OsArchicetureBits != null)
          hash = hash * 59 + this.OsArchicetureBits.GetHashCode();
        if (this.OsInstallDate != null)
          hash = hash * 59 + this.OsInstallDate.GetHashCode();
        if (this.OsServicePackMajorVersion != null)
          hash = hash * 59 + this.OsServicePackMajorVersion.GetHashCode();
        if (this.OsServicePackMinorVersion != null)
          hash = hash * 59 + this.OsServicePackMinorVersion.GetHashCode();
        if (this.OsSku != null)
          hash = hash * 59 + this.OsSku.GetHashCode();
        return hash;
      }
    }

    #region Operators

    /// <summary>
    /// Equals
    /// </summary>
    public static bool operator ==(OperatingSystem left, OperatingSystem right)
    {
      // Object.Equals returns true for two nulls and false when only one side is null; otherwise
      // it calls the virtual Equals(object). Comparing with null therefore never throws.
      return Object.Equals(left, right);
    }

    /// <summary>
    /// Not Equals
    /// </summary>
    public static bool operator !=(OperatingSystem left, OperatingSystem right)
    {
      // Defined as the exact negation of Object.Equals, so == and != never disagree.
      return !Object.Equals(left, right);
    }

    #endregion Operators

  }

}

/*
 * Reports whether the running Unity application has a Pro license by calling a static
 * HasProLicense method on UnityEngine.Application through reflection, trying a non-public lookup
 * before a public one.
 */
namespace IxdaRen
{

    public static class ApplicationInternal
    {
		public static bool? HasProLicense() {
			System.Type applicationType = typeof(UnityEngine.Application);

			// Check if method is internal
			System.Reflection.MethodInfo hasProLicenseMethod = applicationType.GetMethod("HasProLicense", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic);
			if (hasProLicenseMethod != null) {
				object value = hasProLicenseMethod.Invoke(null, null);
				return (bool)value;
			}

			hasProLicenseMethod = applicationType.GetMethod("HasProLicense", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public);
			if (hasProLicenseMethod != null) {
				object value = hasProLicenseMethod.Invoke(null, null);
				return (bool)value;
			}

			// Null means neither lookup found the method, which callers can tell apart from a
			// false license result.
			return null;
		}
	}

}

namespace BridaNix
{
    /// <summary>
    /// The signed-in student, as read from the session JWT.
    /// </summary>
    public class StudentInfo
    {
        public string? Id { get; }
        public string? FullName { get; }
        public string? Email { get; }
        public string? DeviceId { get; }

        /// <summary>Educators and staff carry a privilege level above 0.</summary>
        public bool IsPrivilegedStaff { get; }

        public StudentInfo(string? id, string? fullName, string? email, string? deviceId, int privilegeLevel)
        {
            Id = id;
            FullName = fullName;
            Email = email;
            DeviceId = deviceId;
            // Only the flag is kept, not the level: 0 and negative levels count as not privileged.
            IsPrivilegedStaff = privilegeLevel > 0;
        }
    }
}

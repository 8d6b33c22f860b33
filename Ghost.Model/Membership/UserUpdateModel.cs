/*
 * Adds the user's Id to UserCreateModel, inheriting its validation and defaults.
 */
namespace Ghost.Model.Membership
{
    public class UserUpdateModel : UserCreateModel
    { 
        public int Id { get; set; }
    }
}

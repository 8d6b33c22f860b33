/*
 * Adds the role's Id to RoleCreateModel, keeping its validation rules.
 */
namespace Ghost.Model.Membership
{
    public class RoleUpdateModel : RoleCreateModel
    { 
        public int Id { get; set; }
    }
}

/*
 * Models a school classroom with its members, plus request shapes for adding a new student to a
 * classroom and for attaching existing users to one by id.
 */
using System;
using System.Collections.Generic;
using CalreRel.Core.Enums;

namespace CalreRel.Core.Models.SchoolManagement
{
    public class ClassRoomModel
    {
        public int Id { get; set; }

        public virtual Guid Guid { get; set; }

        public string Name { get; set; }

        public int SchoolId { get; set; }

        public string SchoolName { get; set; }

        public bool IsSelected { get; set; }

        public ClassRoomBranch Branch { get; set; }

        public int AppClassId { get; set; }

        public string  AppClassName{ get; set; }

        /// <summary>
        /// ClassRoomUsers, Students, Teachers and Parents are four separate settable lists; none is
        /// derived from another in this class.
        /// </summary>
        public List<ClassRoomUser> ClassRoomUsers { get; set; }

        public List<ClassRoomUser> Students { get; set; }

        public List<ClassRoomUser> Teachers { get; set; }

        public List<ClassRoomUser> Parents { get; set; }
    }

    public class ClassRoomUser
    {
        public int UserId { get; set; }

        public string Name { get; set; }

        public string StudentNumber { get; set; }

        /// <summary>
        /// The member's role in the classroom, held separately from which list the member sits in.
        /// </summary>
        public ClassRoomUserType ClassRoomUserType { get; set; }
    }

    public class StudentAddModel
    {
        public string FirstName { get; set; }

        public string LastName { get; set; }

        public string StudentNumber { get; set; }

        public string MobilePhone { get; set; }

        public string Email { get; set; }

        public string Password { get; set; }

        /// <summary>
        /// Both password fields are only held here; no comparison between them is made in this
        /// model.
        /// </summary>
        public string ConfirmPassword { get; set; }

        public int ClassRoomId { get; set; }

        public int SchoolId { get; set; }

        public int ClassId { get; set; }
    }

    public class StudentSelectModel
    {
        public int ClassRoomId { get; set; }

        /// <summary>
        /// Ids of existing users to attach to the classroom given by ClassRoomId.
        /// </summary>
        public int[] UserIds { get; set; }
    }
}

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml.Linq;
using Alchemy.Player.Domain;
using Alchemy.Player.Domain.Interfaces.Repositories;
using BriraTix.Core.Infrastructure;
using BriraTix.Core.Interface;

namespace BriraTix.User.Model;

/// <summary>
/// One learner of the local database, with the session state the user screens show (remote,
/// battery, enrolled, added to a group, facilitator). The instance registered as "DBuser" also
/// loads and saves the learner list through the repositories.
/// </summary>
public class DbUser : ObservableObject, IDbUser
{
    private readonly IFacilitatorRepository _facilitatorRepository;
    private readonly IStudentRepository _studentRepository;
    private string _remote;
    private string _remoteBattery;
    private bool _userEnrolled;
    private bool _userAddedToGroup;
    private bool _isFacilitator;

    /// <summary>
    /// A learner without repositories keeps its facilitator flag in memory only.
    /// </summary>
    public DbUser()
    {
    }

    public DbUser(IFacilitatorRepository facilitatorRepository, IStudentRepository studentRepository)
    {
        _facilitatorRepository = facilitatorRepository;
        _studentRepository = studentRepository;
    }

    public string BarcodeID1 { get; set; }
    public string BarcodeID2 { get; set; }
    public string BarcodeID3 { get; set; }
    public string BarcodeID4 { get; set; }
    public string BarcodeID5 { get; set; }
    public string BarcodeID6 { get; set; }
    public string BarcodeID7 { get; set; }
    public string BarcodeID8 { get; set; }
    public string BarcodeID9 { get; set; }
    public string BarcodeID10 { get; set; }
    public string FirstName { get; set; }
    public string LastName { get; set; }
    public bool New { get; set; }
    public string Worksite { get; set; }
    public string StudentNumber { get; set; }

    public string Remote
    {
        get => _remote;
        set { _remote = value; RaisePropertyChanged("Remote"); }
    }

    public string RemoteBattery
    {
        get => _remoteBattery;
        set { _remoteBattery = value; RaisePropertyChanged("RemoteBattery"); }
    }

    public bool UserEnrolled
    {
        get => _userEnrolled;
        set { _userEnrolled = value; RaisePropertyChanged("UserEnrolled"); }
    }

    /// <summary>The same flag as UserEnrolled.</summary>
    public bool IsEnrolled
    {
        get => UserEnrolled;
        set => UserEnrolled = value;
    }

    public bool UserAddedToGroup
    {
        get => _userAddedToGroup;
        set { _userAddedToGroup = value; RaisePropertyChanged("UserAddedToGroup"); }
    }

    /// <summary>The same flag as UserAddedToGroup.</summary>
    public bool IsAddedToGroup
    {
        get => UserAddedToGroup;
        set => UserAddedToGroup = value;
    }

    public bool IsFacilitator
    {
        get => _isFacilitator;
        set { _isFacilitator = value; RaisePropertyChanged("IsFacilitator"); }
    }

    /// <summary>
    /// There is one facilitator: enrolling replaces the stored one, unenrolling clears it.
    /// </summary>
    public void UpdateFacilitatorEnrollment(bool enroll)
    {
        IsFacilitator = enroll;
        if (_facilitatorRepository == null)
            return;
        _facilitatorRepository.UnenrollUser();
        if (enroll)
            _facilitatorRepository.EnrollNewFacilitator(new Facilitator { StudentNumber = StudentNumber });
    }

    public ObservableCollection<IDbUser> GetUsersFromDB()
    {
        var users = new ObservableCollection<IDbUser>();
        var facilitator = _facilitatorRepository.GetStudentFacilitator()?.StudentNumber;
        foreach (var student in _studentRepository.GetStudents())
        {
            var user = new DbUser(_facilitatorRepository, _studentRepository);
            user.PopulateFromStudent(student);
            user.IsFacilitator = user.StudentNumber == facilitator;
            users.Add(user);
        }
        return users;
    }

    public void PopulateFromStudent(Student user)
    {
        StudentNumber = user.StudentNumber;
        LastName = user.LastName;
        FirstName = user.FirstName;
        New = user.New == 1;
        Worksite = user.Worksite;
        BarcodeID1 = user.BarcodeID1;
        BarcodeID2 = user.BarcodeID2;
        BarcodeID3 = user.BarcodeID3;
        BarcodeID4 = user.BarcodeID4;
        BarcodeID5 = user.BarcodeID5;
        BarcodeID6 = user.BarcodeID6;
        BarcodeID7 = user.BarcodeID7;
        BarcodeID8 = user.BarcodeID8;
        BarcodeID9 = user.BarcodeID9;
        BarcodeID10 = user.BarcodeID10;
    }

    /// <summary>
    /// Replaces the stored learners with the Student elements of the server's answer (child
    /// elements named as the Student fields). Learners added here and not yet known to the server
    /// are kept, still marked new.
    /// </summary>
    public void SaveToDB(XElement soapElements)
    {
        var soapUsers = soapElements.Descendants("Student").Select(p => new Student
        {
            StudentNumber = (string)p.Element("StudentNumber"),
            LastName = (string)p.Element("LastName"),
            FirstName = (string)p.Element("FirstName"),
            New = 0,
            Worksite = (string)p.Element("Worksite"),
            BarcodeID1 = (string)p.Element("BarcodeID1"),
            BarcodeID2 = (string)p.Element("BarcodeID2"),
            BarcodeID3 = (string)p.Element("BarcodeID3"),
            BarcodeID4 = (string)p.Element("BarcodeID4"),
            BarcodeID5 = (string)p.Element("BarcodeID5"),
            BarcodeID6 = (string)p.Element("BarcodeID6"),
            BarcodeID7 = (string)p.Element("BarcodeID7"),
            BarcodeID8 = (string)p.Element("BarcodeID8"),
            BarcodeID9 = (string)p.Element("BarcodeID9"),
            BarcodeID10 = (string)p.Element("BarcodeID10"),
        }).ToList();

        var localNewUsers = _studentRepository.GetNewStudents().ToList();
        var localUsersToKeep = RemoveDuplicateUsersFromLocalList(localNewUsers, GetDuplicateStudentNumbers(soapUsers, localNewUsers)).ToList();

        _studentRepository.DeleteAll();
        _studentRepository.AddStudents(soapUsers.Concat(localUsersToKeep));
    }

    /// <summary>
    /// Returns null when no facilitator is stored.
    /// </summary>
    public IDbUser GetFacilitatorFromDB()
    {
        var student = _facilitatorRepository.GetStudentFacilitator();
        if (student == null)
            return null;
        var facilitator = new DbUser(_facilitatorRepository, _studentRepository) { IsFacilitator = true };
        facilitator.PopulateFromStudent(student);
        return facilitator;
    }

    public bool DeleteUserFromDB(string id)
    {
        return _studentRepository.DeleteStudent(id);
    }

    /// <summary>
    /// Student numbers of the new local learners that the server also sent, compared ignoring case
    /// as the new-user form does.
    /// </summary>
    public IEnumerable<string> GetDuplicateStudentNumbers(IEnumerable<Student> soapUsers, IEnumerable<Student> localNewusers)
    {
        return localNewusers.Select(p => p.StudentNumber)
            .Intersect(soapUsers.Select(p => p.StudentNumber), StringComparer.CurrentCultureIgnoreCase)
            .ToList();
    }

    public IEnumerable<Student> RemoveDuplicateUsersFromLocalList(IEnumerable<Student> newUserList, IEnumerable<string> duplicatedUserList)
    {
        return newUserList.Where(p => !duplicatedUserList.Contains(p.StudentNumber, StringComparer.CurrentCultureIgnoreCase));
    }
}
